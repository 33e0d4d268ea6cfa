using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// A unit's attack, HP and distance as three gauges against the stat caps in UserCharacter
/// (MaxUnitAttack, MaxUnitHp, MaxUnitDistance), each with its number. Two more gauges per stat
/// can be shown: "after" for the value an upgrade or a boost gives, with the gain as "+N", and
/// "max" for the value the unit reaches at its level cap.
/// </summary>
public class UIMainStatGage : MonoBehaviour
{
	private const int StatCount = 3;
	private const float TweenDuration = 0.3f;
	private const float BlinkInterval = 0.5f;

	// Stat order: attack, hp, distance.
	private static readonly string[] statNames = { "ui_attack", "ui_hp", "ui_distance" };
	private static readonly int[] statMax = { UserCharacter.MaxUnitAttack, UserCharacter.MaxUnitHp, UserCharacter.MaxUnitDistance };

	private UILabel[] ui_value = new UILabel[StatCount];
	private UILabel[] ui_add_value = new UILabel[StatCount];
	private UIProgressBar[] ui_gage = new UIProgressBar[StatCount];
	private UIProgressBar[] ui_gage_after = new UIProgressBar[StatCount];
	private UIProgressBar[] ui_gage_max = new UIProgressBar[StatCount];

	private bool isInit = false;
	private bool isVisibleGageAfter = false;
	private bool isVisibleGageMax = false;
	private bool isColorBlink = false;
	private float blinkTime = 0f;

	/// <summary>
	/// Shows the after gauges and the "+N" gains.
	/// </summary>
	public bool IsVisibleGageAfter
	{
		get { return isVisibleGageAfter; }
		set
		{
			InitUI();
			isVisibleGageAfter = value;
			for (int i = 0; i < StatCount; i++)
			{
				ui_gage_after[i].gameObject.SetActive(value);
				ui_add_value[i].gameObject.SetActive(value);
			}
		}
	}

	/// <summary>
	/// Shows the level cap gauges.
	/// </summary>
	public bool IsVisibleGageMax
	{
		get { return isVisibleGageMax; }
		set
		{
			InitUI();
			isVisibleGageMax = value;
			for (int i = 0; i < StatCount; i++)
			{
				ui_gage_max[i].gameObject.SetActive(value);
			}
		}
	}

	/// <summary>
	/// Makes the after gauges blink, to draw the eye to an upgrade preview.
	/// </summary>
	public bool IsColorBlink
	{
		get { return isColorBlink; }
		set
		{
			InitUI();
			isColorBlink = value;
			blinkTime = 0f;
			for (int i = 0; i < StatCount; i++)
			{
				ui_gage_after[i].alpha = 1f;
			}
		}
	}

	void Awake()
	{
		InitUI();
	}

	/// <summary>
	/// Safe to call more than once; the children are looked up once. The after and max gauges
	/// start hidden.
	/// </summary>
	public void InitUI()
	{
		if (isInit)
		{
			return;
		}
		isInit = true;

		Transform trans = transform;
		for (int i = 0; i < StatCount; i++)
		{
			Transform stat = trans.FindChild(statNames[i]);
			ui_value[i] = stat.FindChild("ui_value").GetComponent<UILabel>();
			ui_add_value[i] = stat.FindChild("ui_add_value").GetComponent<UILabel>();
			ui_gage[i] = stat.FindChild("ui_gage").GetComponent<UIProgressBar>();
			ui_gage_after[i] = stat.FindChild("ui_gage_after").GetComponent<UIProgressBar>();
			ui_gage_max[i] = stat.FindChild("ui_gage_max").GetComponent<UIProgressBar>();
		}

		IsVisibleGageAfter = false;
		IsVisibleGageMax = false;
	}

	void Update()
	{
		if (!isColorBlink || !isVisibleGageAfter)
		{
			return;
		}

		// Unscaled time, so the blink keeps going while the game is paused or slowed.
		blinkTime += Time.unscaledDeltaTime;
		if (blinkTime >= BlinkInterval)
		{
			blinkTime -= BlinkInterval;
			for (int i = 0; i < StatCount; i++)
			{
				ui_gage_after[i].alpha = (ui_gage_after[i].alpha > 0.5f) ? 0.3f : 1f;
			}
		}
	}

	/// <summary>
	/// Shows the unit's stats; null empties the numbers and the gauges. With tween the gauges slide
	/// to the new values, otherwise they jump.
	/// </summary>
	public void SetUserCharacter(UserCharacter userCharacter, bool tween = true)
	{
		InitUI();

		if (userCharacter == null)
		{
			for (int i = 0; i < StatCount; i++)
			{
				ui_value[i].text = string.Empty;
				ui_add_value[i].text = string.Empty;
				SetGage(ui_gage[i], 0f, tween);
				SetGage(ui_gage_after[i], 0f, tween);
				SetGage(ui_gage_max[i], 0f, tween);
			}
			return;
		}

		int[] stats = GetStats(userCharacter);
		int[] maxStats = GetMaxLevelStats(userCharacter);
		for (int i = 0; i < StatCount; i++)
		{
			ui_value[i].text = stats[i].ToString();
			ui_add_value[i].text = string.Empty;
			SetGage(ui_gage[i], GetRate(stats[i], i), tween);
			SetGage(ui_gage_after[i], GetRate(stats[i], i), tween);
			SetGage(ui_gage_max[i], GetRate(maxStats[i], i), tween);
		}
	}

	/// <summary>
	/// Upgrade preview: the base unit's stats, with the after gauges and "+N" showing afterUnit's
	/// stats plus the boost the materials add.
	/// </summary>
	public void SetUserCharacterUpgrade(UserCharacter baseUnit, UserCharacter afterUnit, int boostAttack, int boostHp, int boostDistance, bool tween = true)
	{
		InitUI();

		int[] boosts = { boostAttack, boostHp, boostDistance };
		int[] stats = GetStats(baseUnit);
		int[] afterStats = GetStats(afterUnit);
		int[] maxStats = GetMaxLevelStats(afterUnit);

		for (int i = 0; i < StatCount; i++)
		{
			afterStats[i] += boosts[i];
			maxStats[i] += boosts[i];

			ui_value[i].text = stats[i].ToString();
			ui_add_value[i].text = GetAddText(afterStats[i] - stats[i]);
			SetGage(ui_gage[i], GetRate(stats[i], i), tween);
			SetGage(ui_gage_after[i], GetRate(afterStats[i], i), tween);
			SetGage(ui_gage_max[i], GetRate(maxStats[i], i), tween);
		}
	}

	/// <summary>
	/// A boost unit's stats, with the after gauges and "+N" showing what it adds to the unit it is
	/// fed to.
	/// </summary>
	public void SetBoostUnitShowAddValue(UserCharacter userCharacter, ExBoostStatData boostStatData)
	{
		SetUserCharacter(userCharacter);

		int[] stats = GetStats(userCharacter);
		int[] boosts = { boostStatData.attack, boostStatData.hp, boostStatData.distance };
		for (int i = 0; i < StatCount; i++)
		{
			ui_add_value[i].text = GetAddText(boosts[i]);
			SetGage(ui_gage_after[i], GetRate(stats[i] + boosts[i], i), true);
		}
	}

	private static int[] GetStats(UserCharacter userCharacter)
	{
		return new int[] { userCharacter.attack, userCharacter.hp, userCharacter.attackDistance };
	}

	/// <summary>
	/// The stats at the unit's level cap: the table's base stats, the level bonus at
	/// GetMaxLevelFinal and the unit's boosts. Without table data the current stats are used.
	/// </summary>
	private static int[] GetMaxLevelStats(UserCharacter userCharacter)
	{
		ExCharacterData origin = userCharacter.Origin;
		if (origin == null)
		{
			return GetStats(userCharacter);
		}

		int[] stats = { origin.characterStat.attack, origin.characterStat.hp, origin.characterStat.distance };
		ExportUnitLevelStat levelStat = Singleton<DataManager>.Instance.GetUnitLevelStat(userCharacter.GetMaxLevelFinal(), userCharacter.grade, userCharacter.job);
		if (levelStat != null)
		{
			stats[0] += levelStat.attack;
			stats[1] += levelStat.hp;
			stats[2] += levelStat.distance;
		}
		stats[0] += userCharacter.boost_attack;
		stats[1] += userCharacter.boost_hp;
		stats[2] += userCharacter.boost_distance;
		return stats;
	}

	/// <summary>
	/// Share of the stat's cap, e.g. attack 30000 of 120000 gives 0.25.
	/// </summary>
	private static float GetRate(int value, int statIndex)
	{
		return Mathf.Clamp01((float)value / (float)statMax[statIndex]);
	}

	/// <summary>
	/// "+N" for a gain, empty for none.
	/// </summary>
	private static string GetAddText(int addValue)
	{
		if (addValue > 0)
		{
			return string.Format("+{0}", addValue);
		}
		return string.Empty;
	}

	private static void SetGage(UIProgressBar gage, float value, bool tween)
	{
		HOTween.Kill(gage);
		if (tween)
		{
			HOTween.To(gage, TweenDuration, "value", value);
		}
		else
		{
			gage.value = value;
		}
	}
}
