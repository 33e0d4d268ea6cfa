/*
 * Keeps normal and special grade counts and writes them to their labels only when they have
 * changed. The Set and Add calls update a count and raise that count's own dirty flag, and
 * UpdateUI flushes each flagged label once. Awake records both labels' world positions for other
 * code to read.
 */
using UnityEngine;

public class UIItemCount : MonoBehaviour
{
	public Vector3 NomalGradePosition { get; private set; }
	public Vector3 SpecialGradePosition { get; private set; }

	[SerializeField]
	private UILabel normalGradeCountLabel;
	[SerializeField]
	private UILabel specialGradeCountLabel;

	/// <summary>
	/// Both counts start at 0, so setting 0 never marks them dirty and the labels keep their
	/// authored text.
	/// </summary>
	private int normalGradeCount;
	private int specialGradeCount;

	private bool isDirtyNormal;
	private bool isDirtySpecial;

	void Awake()
	{
		NomalGradePosition = this.normalGradeCountLabel.transform.position;
		SpecialGradePosition = this.specialGradeCountLabel.transform.position;

	}

	public void SetNormalGradeCount(int value)
	{
        if (normalGradeCount != value)
        {
            normalGradeCount = value;
            isDirtyNormal = true;
        }
	}

	public void SetSpecialGradeCount(int value)
	{
        if (specialGradeCount != value)
        {
            specialGradeCount = value;
            isDirtySpecial = true;
        }
	}

	public void AddNormalGradeCount(int value)
	{
		// Adds a delta to the current count; a delta of 0 changes nothing and marks nothing dirty.
		this.SetNormalGradeCount(this.normalGradeCount + value);
	}

	public void AddSpecialGradeCount(int value)
	{
		this.SetSpecialGradeCount(this.specialGradeCount + value);
	}

	public void UpdateUI()
	{
		if (isDirtyNormal)
		{
			this.normalGradeCountLabel.text = this.normalGradeCount.ToString();
            isDirtyNormal = false;
		}

        if (isDirtySpecial)
        {
			this.specialGradeCountLabel.text = specialGradeCount.ToString();
			isDirtySpecial = false;
        }
	}

}
