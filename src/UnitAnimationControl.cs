/*
 * Drives a unit's sprite Animator and tint through hashed parameter names, and swaps the sprite
 * prefab on demand. AddSprite instantiates a character prefab under the owner's body and assigns
 * it to EntitySpriteGameObject. That setter attaches a SpriteAdditiveColorControl, copies the
 * prefab's head, center and bottom anchors onto the Unit, and caches the Animator that the Play
 * and Set methods write to. SetChickenMode hides the current sprite behind a replacement chosen by
 * the owner's sex and brings it back later. Facing works in two steps: the AnimationDirection
 * setter records a snapped direction and marks it dirty, and CheckAnimationDirection later applies
 * it as mirroring and the Front flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Unit))]
public class UnitAnimationControl : MonoBehaviour
{

	public static Dictionary<CharacterSex, string> chickenSpriteNameDic = new Dictionary<CharacterSex, string>();



	#region Animator state, parameter strings
	/// <summary>
	/// Raw quaternion components, not Euler angles: only y is non-zero, so it is a half turn about
	/// the vertical axis, which SetRight uses to mirror the sprite.
	/// </summary>
	private static readonly Quaternion rotationMirror = new Quaternion(0f, 180f, 0f, 0f);
	
	/// <summary>
	/// Hashed with the "Base Layer." prefix so they match AnimatorStateInfo.fullPathHash, not
	/// shortNameHash.
	/// </summary>
	public static readonly int animatorState_FrontIdle = Animator.StringToHash("Base Layer.unit_front_idle");
	public static readonly int animatorState_BackIdle = Animator.StringToHash("Base Layer.unit_back_idle");
	public static readonly int animatorState_FrontReady = Animator.StringToHash("Base Layer.unit_front_ready");
	public static readonly int animatorState_BackReady = Animator.StringToHash("Base Layer.unit_back_ready");
	public static readonly int animatorState_FrontDamage = Animator.StringToHash("Base Layer.unit_front_damage");
	public static readonly int animatorState_BackDamage = Animator.StringToHash("Base Layer.unit_back_damage");
	public static readonly int animatorState_SkillUltimate = Animator.StringToHash("Base Layer.unit_skill_a");
	
	
	/// <summary>
	/// Each string must match the controller's parameter name exactly, case included, as with the
	/// lowercase "failed".
	/// </summary>
	public static readonly int animatorParameter_Pull = Animator.StringToHash("Pull");
	public static readonly int animatorParameter_Run = Animator.StringToHash("Run");
	public static readonly int animatorParameter_Front = Animator.StringToHash("Front");
	public static readonly int animatorParameter_Hurt = Animator.StringToHash("Hurt");
	public static readonly int animatorParameter_Speed = Animator.StringToHash("Speed");
	public static readonly int animatorParameter_Dead = Animator.StringToHash("Dead");
	public static readonly int animatorParameter_Victory = Animator.StringToHash("Victory");
	public static readonly int animatorParameter_Ultimate = Animator.StringToHash("Ultimate");
	public static readonly int animatorParameter_Failed = Animator.StringToHash("failed");
	#endregion

	/// <summary>
	/// Filled in Awake from the required Unit; the EntitySpriteGameObject setter dereferences it,
	/// so sprites can only be assigned after Awake.
	/// </summary>
	private Unit Owner { get; set; }

	private GameObject entitySpriteGameObject;
	public GameObject EntitySpriteGameObject {
		get {
			return this.entitySpriteGameObject;
		}
		set {
			this.entitySpriteGameObject = value;
			// Assigning null only clears the field; the cached animator and colour control stay
			// pointed at the previous sprite until a new one is assigned.
			if (this.entitySpriteGameObject != null) {
				this.spriteAdditiveColorControl = this.entitySpriteGameObject.AddComponent<SpriteAdditiveColorControl> ();

				// The prefab must have direct children named head, center and bottom;
				// Transform.Find returns null otherwise, and the .transform access then throws.
				Owner.HeadTransform.localPosition = this.entitySpriteGameObject.transform.Find ("head").transform.localPosition;
				Owner.CenterTransform.localPosition = this.entitySpriteGameObject.transform.Find ("center").transform.localPosition;
				Owner.BottomTransform.localPosition = this.entitySpriteGameObject.transform.Find ("bottom").transform.localPosition;

				this.animator = this.entitySpriteGameObject.GetComponent<Animator> ();
			}
		}
	}

	public GameObject TempSpriteGameObject { get; set; }

	[SerializeField]
	private Animator animator;

	[SerializeField]
	private SpriteAdditiveColorControl spriteAdditiveColorControl;

	private bool IsChickenMode { get; set; }

	// Direction
	private bool isDirtyAnimationDirection;
	[SerializeField]
	private Vector3 animationDirection;
	public Vector3 AnimationDirection {
		get {
			return this.animationDirection;
		}
		// Each axis snaps to -1 or 1 by sign, but a zero component keeps the stored value, so a
		// zero input never changes that axis's sign. Example: value (-2, 3, 0) gives (-1, 1, 1),
		// stored normalized as about (-0.577, 0.577, 0.577).
		set {
			float newAnimationX = this.animationDirection.x;
			float newAnimationY = this.animationDirection.y;
			if (value.x < 0) {
				newAnimationX = -1;
			} else if (value.x > 0) {
				newAnimationX = 1;
			}
			if (value.y < 0) {
				newAnimationY = -1;
			} else if (value.y > 0) {
				newAnimationY = 1;
			}
			Vector3 newAnimationDirection = new Vector3 (newAnimationX, newAnimationY, 1);
			// The dirty flag is raised only on an actual change, so CheckAnimationDirection does
			// no work while the facing holds steady.
			if (this.animationDirection != newAnimationDirection.normalized) {
				this.animationDirection = newAnimationDirection.normalized;
				this.isDirtyAnimationDirection = true;
			}
		}
	}

	private void Awake()
	{
		Owner = GetComponent<Unit>();
	}

	

    public string spriteName;

	/// <summary>
	/// Replaces any existing sprite, records the prefab name, parents the new instance under the
	/// owner's body with a reset local transform, and has the owner build its shadow.
	/// </summary>
	public void AddSprite(string spriteName)
	{
		if (this.EntitySpriteGameObject != null)
		{
			// Destroy only takes effect at the end of the frame; unparenting first removes the old
			// sprite from BodyTransform's children at once.
			this.EntitySpriteGameObject.transform.parent = null;
			GameObject.Destroy(this.EntitySpriteGameObject);
		}
		this.spriteName = spriteName;
		GameObject entitySpriteGameObject = ResourceHelper.LoadCharacterUnit (spriteName);
		entitySpriteGameObject = GameObject.Instantiate(entitySpriteGameObject);
		entitySpriteGameObject.name = "Entity Sprite";

        // Mob Body Transform
        entitySpriteGameObject.transform.parent = Owner.BodyTransform;
		entitySpriteGameObject.transform.Reset ();

		// Goes through the property setter so the anchors, colour control and animator are rebound
		// to the new instance.
		this.EntitySpriteGameObject = entitySpriteGameObject;

		Owner.CreateShadow();
	}
	/// <summary>
	/// Calls that don't change the mode are ignored via IsChickenMode, and the FX_CHANGE effect
	/// plays only on a real switch.
	/// </summary>
	public void SetChickenMode (bool value) {
		UnitFXControl fxControl = GetComponent<UnitFXControl>();
		if (value) {
			if (IsChickenMode == false) {
				IsChickenMode = true;
				this.TempSpriteGameObject = this.EntitySpriteGameObject;
				this.TempSpriteGameObject.SetActive (false);
				// Clearing the field keeps AddSprite from destroying the stashed original sprite.
				this.EntitySpriteGameObject = null;
				GameDebuffChickenSettings[] debuffChickenSettings = GameSettings.Get().etcSettings.debuffChickenSettings;
				GameDebuffChickenSettings gameDebuffChickenSetting = Array.Find(debuffChickenSettings, (x) => x.sex == Owner.Sex);
				AddSprite(gameDebuffChickenSetting.resource);
				if (fxControl!=null) {
					fxControl.ShowFX(UnitFXControl.UnitFXType.FX_CHANGE);
				}
			}
		} else {
			if (IsChickenMode) {
				IsChickenMode = false;
				// Destroys the chicken sprite and reassigns the stashed one through the setter so
				// the animator and anchors point at it again.
				GameObject.Destroy(EntitySpriteGameObject);
				this.EntitySpriteGameObject = this.TempSpriteGameObject;
				this.EntitySpriteGameObject.SetActive (true);
				if (fxControl!=null) {
					fxControl.ShowFX(UnitFXControl.UnitFXType.FX_CHANGE);
				}
			}
		}
	}
	/// <summary>
	/// Sets the world rotation, so EntitySpriteGameObject must already exist.
	/// </summary>
	public void SetRight(bool value)
	{
        if(value)
        {
            EntitySpriteGameObject.transform.rotation = Quaternion.identity;
        }
        else
        {
            EntitySpriteGameObject.transform.rotation = UnitAnimationControl.rotationMirror;
        }
	}
	public void SetFront (bool value)
	{
		if (this.animator != null)
		{
			this.animator.SetBool(UnitAnimationControl.animatorParameter_Front, value);
		}
	}

	public void SetSpeed (float value)
	{
		if (this.animator != null)
		{
			this.animator.SetFloat (UnitAnimationControl.animatorParameter_Speed, value);
		}
	}
	public void SetDead (bool value)
	{
		if (this.animator != null)
		{
			this.animator.SetBool(UnitAnimationControl.animatorParameter_Dead, value);
		}
	}


	/// <summary>
	/// Clears the movement and victory flags and zeroes Speed so the controller can return to an
	/// idle state.
	/// </summary>
	public void PlayIdle ()
	{
		if (this.animator != null)
		{
            this.animator.SetBool(animatorParameter_Pull, false);
            this.animator.SetBool(animatorParameter_Run, false);
            this.animator.SetBool(animatorParameter_Victory, false);
            this.animator.SetFloat(animatorParameter_Speed, 0);
        }
	}
	public void PlayRevive ()
	{
		if (this.animator != null)
		{
			this.animator.SetBool(animatorParameter_Pull, false);
			this.animator.SetBool(animatorParameter_Run, false);
			this.animator.SetBool(animatorParameter_Victory, false);
			this.animator.SetFloat(animatorParameter_Speed, 0);
			this.animator.SetBool(animatorParameter_Dead, false);
		}
		// Runs even without an animator: a white flash on the sprite plus a birth effect at the
		// unit's feet.
		this.spriteAdditiveColorControl.WhiteFX(0.5f, 0.1f, 1f);
		Singleton<FXManager>.Instance.ActivateFX("ef_birth", Owner.BottomPosition, true);
	}

	public void PlayPull ()
	{
		if (this.animator != null)
		{
			this.animator.SetBool (animatorParameter_Pull, true);
			this.animator.SetBool (animatorParameter_Run, false);
		}
	}
	public void PlayRun ()
	{
		if (this.animator != null)
		{
			this.animator.SetBool (animatorParameter_Pull, false);
			this.animator.SetBool (animatorParameter_Run, true);
		}
	}
	public void PlayUltimate()
	{
		if (this.animator != null)
		{
			this.animator.SetBool (animatorParameter_Front, true);
			this.animator.SetBool (animatorParameter_Run, false);
			this.animator.SetFloat (animatorParameter_Speed, 0);
			this.animator.SetTrigger (animatorParameter_Ultimate);
		}
	}
	/// <summary>
	/// Length in seconds of the current layer 0 state, or 0 with no animator. Parameter changes are
	/// only evaluated on the animator's next update, so right after a Play call this can still
	/// report the previous state.
	/// </summary>
	public float GetCurrentAnimationLength ()
	{
		float length = 0;

		if (this.animator != null)
		{
			length = this.animator.GetCurrentAnimatorStateInfo (0).length;
		}

		return length;
	}

	public void PlayKilling ()
	{
		if (this.animator != null)
		{
			AnimatorStateInfo animatorStateInfo = this.animator.GetCurrentAnimatorStateInfo (0);
			// Hurt is not fired again while a front or back damage state is already playing, so
			// the damage clip isn't restarted.
			if (animatorStateInfo.fullPathHash != UnitAnimationControl.animatorState_FrontDamage &&
				animatorStateInfo.fullPathHash != UnitAnimationControl.animatorState_BackDamage)
			{
				this.animator.SetTrigger (UnitAnimationControl.animatorParameter_Hurt);
			}

			this.animator.SetBool (UnitAnimationControl.animatorParameter_Dead, true);
        }

		// Tints toward white with zero alpha; the material colour uses the same duration argument
		// that SetColor passes.
		this.spriteAdditiveColorControl.SetAdditiveColor(new Color(1f, 1f, 1f, 0f), 0.2f);
		this.spriteAdditiveColorControl.SetMaterialColor(new Color(1f, 1f, 1f, 0f), 0.5f);
	}

	public void PlayHurt ()
	{
		if (this.animator != null)
		{
			AnimatorStateInfo animatorStateInfo = this.animator.GetCurrentAnimatorStateInfo (0);
			if (animatorStateInfo.fullPathHash != UnitAnimationControl.animatorState_FrontDamage &&
				animatorStateInfo.fullPathHash != UnitAnimationControl.animatorState_BackDamage)
			{
				this.animator.SetTrigger (UnitAnimationControl.animatorParameter_Hurt);
			}
		}
		this.spriteAdditiveColorControl.WhiteFX(0, 0.1f, 0.1f);
	}

	public void PlayFail ()
	{
		if (this.animator != null)
		{
			this.animator.SetTrigger (animatorParameter_Failed);
			this.animator.SetBool (animatorParameter_Dead, true);
		}
	}

	public void PlayVictory ()
	{
		if (this.animator != null)
		{
			this.animator.SetBool (UnitAnimationControl.animatorParameter_Front, true);
			this.animator.SetBool (UnitAnimationControl.animatorParameter_Victory, true);
		}
	}

	/// <summary>
	/// Coroutine that must be started with StartCoroutine: it holds Pull for 1.2 seconds, then
	/// clears it. Without an animator it ends at once.
	/// </summary>
	public IEnumerator PlayActiveSkillAnimation ()
	{
		if (this.animator != null)
		{
			this.animator.SetBool (animatorParameter_Pull, true);
			this.animator.SetBool (animatorParameter_Run, false);
			yield return new WaitForSeconds(1.2F);
			this.animator.SetBool (animatorParameter_Pull, false);
			this.animator.SetBool (animatorParameter_Run, false);
		}
    }

	public void SetColor (Color color, float duration)
	{
		this.spriteAdditiveColorControl.SetMaterialColor(color, duration);
	}

	/// <summary>
	/// Applies a pending direction set through AnimationDirection, then clears the flag.
	/// </summary>
	public void CheckAnimationDirection () {
		if (!this.isDirtyAnimationDirection) {
			return;
		}
		// x >= 0 faces right and y < 0 faces front. Example: stored (-0.577, 0.577, 0.577) mirrors
		// the sprite and sets Front to false.
		bool isRight = this.AnimationDirection.x >= 0;
		this.SetRight(isRight);
		bool isFront = this.AnimationDirection.y < 0;
		this.SetFront(isFront);
		this.isDirtyAnimationDirection = false;
	}
}
