/*
 * Places a character either in a UI frame or in the garden scene, moves it along a path by walking
 * or by floating under a dandelion, seats it on a chair, and then lets it eat a dessert or drink
 * from a tea cup. The flags isSitting, isEating, isDrinking, isTransiting and isInUIFrame are
 * shared by every movement and feeding method, and they decide what may start and whether the
 * character counts as busy. All animation changes go through PlayAnimation. PlayAnimation enforces
 * a short cooldown, and Update replays the last request made during that cooldown. Awake must run
 * first, because it finds the animator, the joints and the two audio sources that the rest of the
 * code uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BakingCommon;
using DG.Tweening;
using LDFW.Math;
using LDFW.Tweener;
using UnityEngine;

namespace GardenScene
{
	/// <summary>
	/// Subclasses provide the flying and eating colliders and fill in the sound IDs that
	/// PlayAnimationStateSoundEffect loads.
	/// </summary>
	public abstract class CharacterController : MonoBehaviour
	{
		public Transform targetModel;
		public Transform partyHat;
		public Transform oldHat;
		protected Animator animator;
		private DandelionController dandelionController;
		public CapsuleCollider eatingCollider;
		public bool isEating;
		public bool isDrinking;
		public bool isSitting;
		public bool isTransiting;
		public Vector3[] dessertLocalPositionList;
		public Vector3[] dessertLocalRotationList;
		public Vector3[] dessertLocalScaleList;
		public Vector3 teaCupLocalPosition;
		public Vector3 teaCupLocalRotation;
		public Vector3 teaCupLocalScale = Vector3.one;
		public CharacterType characterType;
		public ParticleSystem loveEffect;
		protected Vector3 characterUIFrameLocalPosition = new Vector3(0f, -109f, -94f);
		protected Vector3 characterUIFrameLocalScale;
		protected Vector3 characterChairLocalPosition = new Vector3(0f, 0f, 0.297f);
		protected Vector3 dandelionLocalPosition = Vector3.zero;
		protected Vector3 dandelionLocalRotation = Vector3.zero;
		protected string dandelionResourceLocation = "GardenScene/Dandelion/";
		public Transform EatJoint;
		protected Transform DrinkJoint;
		public ParticleSystem eatFoodEffect;
		public float eatingDuration = 3f;
		public float drinkingDuration = 3f;
		public float walkingSpeed = 1f;
		protected string eatSoundID;
		protected string drinkSoundID;
		protected string waitToEatSoundID;
		protected string idleSoundID;
		protected string cheerSoundID;
		protected string pickupSoundID;
		protected string runSoundID;
		protected string floatSoundID;
		protected string fallToGroundSoundID;
		protected string sitSoundID;
		protected string shockSoundID;
		/// <summary>
		/// Starts true, so until the character walks, floats or is set on a chair, IsCharacterBusy
		/// reports busy and only Lift sounds play.
		/// </summary>
		private bool isInUIFrame = true;
		/// <summary>
		/// StartDrinking also stores its coroutine here, so this field holds whichever feeding
		/// coroutine was started last.
		/// </summary>
		private IEnumerator eatingIEnumerator;
		private IEnumerator drinkingIEnumerator;
		private AudioSource soundAudioSource;
		private AudioSource voiceAudioSource;
		/// <summary>
		/// Counts the standby entries still to skip before the idle sound plays again.
		/// </summary>
		private int standbyAnimationStateConsecutiveEnterTime;
		private CharacterAnimationState currentAnimatorState = CharacterAnimationState.NONE;
		private CharacterAnimationState nextAnimatorState = CharacterAnimationState.NONE;
		/// <summary>
		/// The minimum gap in seconds between two animator triggers.
		/// </summary>
		private float animationCDTime = 0.4f;
		private float animationCDCountDown;

		/// <summary>
		/// Expects the first child to be the model that carries the Animator and the help_point001
		/// joints. The scale at this point is kept as the UI-frame scale.
		/// </summary>
		protected void Awake()
		{
			targetModel = base.transform.GetChild(0);
			animator = targetModel.GetComponent<Animator>();
			base.transform.localPosition = characterUIFrameLocalPosition;
			characterUIFrameLocalScale = base.transform.localScale;
			EatJoint = targetModel.Find("help_point001/EatPoint");
			DrinkJoint = targetModel.Find("help_point001/DrinkPoint");
			soundAudioSource = base.gameObject.AddComponent<AudioSource>();
			voiceAudioSource = base.gameObject.AddComponent<AudioSource>();
			StopAnimationStateSoundEffect();
			// Gives each sound behaviour on the animator a reference back to this controller.
			CharacterSoundAnimationStateBehaviour[] behaviours = animator.GetBehaviours<CharacterSoundAnimationStateBehaviour>();
			foreach (CharacterSoundAnimationStateBehaviour characterSoundAnimationStateBehaviour in behaviours)
			{
				characterSoundAnimationStateBehaviour.characterController = this;
			}
			isSitting = (isDrinking = (isEating = false));
		}

		/// <summary>
		/// Shows the party hat for cake and the old hat for any other dessert. Either hat may be
		/// left unassigned.
		/// </summary>
		private void Start()
		{
			if (GlobalGameState.currentDessertType == DessertType.Cake)
			{
				if (partyHat != null)
				{
					partyHat.gameObject.SetActive(true);
				}
				if (oldHat != null)
				{
					oldHat.gameObject.SetActive(false);
				}
			}
			else
			{
				if (partyHat != null)
				{
					partyHat.gameObject.SetActive(false);
				}
				if (oldHat != null)
				{
					oldHat.gameObject.SetActive(true);
				}
			}
		}

		/// <summary>
		/// When the cooldown runs out, a queued state is played. For example, a Walk trigger at t=0
		/// sets 0.4 s, a Landing request at t=0.1 is stored, and Landing plays at about t=0.4.
		/// </summary>
		private void Update()
		{
			if (animationCDCountDown > 0f)
			{
				animationCDCountDown -= Time.deltaTime;
				if (animationCDCountDown <= 0f && nextAnimatorState != CharacterAnimationState.NONE)
				{
					PlayAnimation(nextAnimatorState);
					nextAnimatorState = CharacterAnimationState.NONE;
				}
			}
		}

		/// <summary>
		/// Puts the character back under the UI parent with its original frame position, 180-degree
		/// facing and scale, and marks it as out of the scene.
		/// </summary>
		public void DropCharacterToUIFrame(RectTransform uiParent)
		{
			isInUIFrame = true;
			base.transform.parent = uiParent;
			base.transform.localPosition = characterUIFrameLocalPosition;
			base.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
			base.transform.localScale = characterUIFrameLocalScale;
			PlayAnimation(CharacterAnimationState.StandBy_Breathing);
			animator.SetBool("is_in_scene", false);
			StopAnimationStateSoundEffect();
		}

		public abstract void AddFlyingBoxCollider();

		public abstract void GenerateEatingCollider();

		public void StartWalking(LDFWPath path)
		{
			targetModel.localPosition = Vector3.zero;
			PlayAnimation(CharacterAnimationState.Walk);
			animator.SetBool("is_in_scene", true);
			StartCoroutine(WalkingCoroutine(path));
		}

		/// <summary>
		/// Progress along the path is totalLength/duration, where duration = totalDistance/1.4 and
		/// totalLength grows by walkingSpeed per second. For a path of 7 units, duration is 5, so
		/// at speed 1 the walk takes about 5 s. The facing target looks 1% further ahead, clamped
		/// to the path end.
		/// </summary>
		protected IEnumerator WalkingCoroutine(LDFWPath path)
		{
			isInUIFrame = false;
			isTransiting = true;
			float totalLength = 0f;
			float duration = path.totalDistance / 1.4f;
			base.transform.position = path.Evaluate(totalLength / duration);
			base.transform.LookAt(path.Evaluate(Mathf.Min(1f, totalLength / duration * 1.01f)));
			// Waits one frame so other characters have moved before the first proximity check. If
			// this character is too close, it skips 0.8 ahead.
			yield return null;
			if (ReferencePositionParentController.Instance.IsTooCloseToCharactersInFront(this))
			{
				totalLength += 0.8f;
			}
			while (totalLength < duration)
			{
				base.transform.position = path.Evaluate(totalLength / duration);
				base.transform.LookAt(path.Evaluate(Mathf.Min(1f, totalLength / duration * 1.01f)));
				// When crowding occurs mid-walk, progress jumps 0.5 ahead and the character
				// sidesteps to that new point, which takes 2 s.
				if (ReferencePositionParentController.Instance.IsTooCloseToCharactersInFront(this))
				{
					totalLength += 0.5f;
					yield return WalkingToAsideCoroutine(base.transform.position, path.Evaluate(Mathf.Min(1f, totalLength / duration)));
				}
				yield return null;
				totalLength += Time.deltaTime * walkingSpeed;
			}
			yield return StartCoroutine(JumpToChair());
			isTransiting = false;
		}

		/// <summary>
		/// The midpoint is pushed 0.6 sideways from the straight line. With a direction d, the
		/// first branch's offset is (-d.z, 0, d.x) with d.x &gt; 0 and the second's is (d.z, 0,
		/// -d.x) with d.x &lt;= 0, so the offset's z is never negative. Two one-second tweens are
		/// used, first to the midpoint and then to the target.
		/// </summary>
		protected IEnumerator WalkingToAsideCoroutine(Vector3 fromPosition, Vector3 toPosition)
		{
			DebugLogger.Log("Walk aside");
			Vector3 middlePosition = fromPosition;
			if (fromPosition.x < toPosition.x)
			{
				middlePosition = Vector3.Cross(Vector3.down, (toPosition - fromPosition).normalized) * 0.6f + (fromPosition + toPosition) * 0.5f;
			}
			else
			{
				middlePosition = Vector3.Cross((toPosition - fromPosition).normalized, Vector3.down) * 0.6f + (fromPosition + toPosition) * 0.5f;
			}
			base.transform.gameObject.AddComponent<LDFWTweenWorldPosition>().InitAutoDestroyComponent(base.transform.position, middlePosition, 1f);
			base.transform.LookAt(middlePosition);
			yield return new WaitForSeconds(1f);
			base.transform.gameObject.AddComponent<LDFWTweenWorldPosition>().InitAutoDestroyComponent(base.transform.position, toPosition, 1f);
			base.transform.LookAt(toPosition);
			yield return new WaitForSeconds(1f);
		}

		public void StartFloating(LDFWPath path)
		{
			DebugLogger.Log("Start floating is called");
			targetModel.localPosition = Vector3.zero;
			PlayAnimation(CharacterAnimationState.Floating);
			animator.SetBool("is_in_scene", true);
			StartCoroutine(FloatingCoroutine(path));
		}

		/// <summary>
		/// A dandelion prefab is loaded from Resources and parented at the character's origin. The
		/// duration is half the path length and progress grows 1 per second, so a 10-unit path
		/// takes about 5 s. The look target's height is flattened to keep the character upright.
		/// </summary>
		protected IEnumerator FloatingCoroutine(LDFWPath path)
		{
			isInUIFrame = false;
			isTransiting = true;
			dandelionController = (Instantiate(Resources.Load(dandelionResourceLocation)) as GameObject).GetComponent<DandelionController>();
			dandelionController.transform.SetParent(base.transform);
			dandelionController.transform.localPosition = Vector3.zero;
			dandelionController.transform.localEulerAngles = Vector3.zero;
			dandelionController.transform.localScale = Vector3.one;
			dandelionController.FloatWithCharacter();
			float totalLength = 0f;
			float duration = path.totalDistance * 0.5f;
			while (totalLength < duration)
			{
				base.transform.position = path.Evaluate(totalLength / duration);
				Vector3 p = path.Evaluate(Mathf.Min(1f, totalLength / duration * 1.01f));
				p.y = base.transform.position.y;
				base.transform.LookAt(p);
				yield return null;
				totalLength += Time.deltaTime;
			}
			// The dandelion is unparented before it floats away so that it no longer follows the
			// character, which drops to local height 0 over 0.5 s.
			dandelionController.transform.parent = null;
			PlayAnimation(CharacterAnimationState.Landing);
			base.gameObject.AddComponent<LDFWTweenPosition>().InitAutoDestroyComponent(base.transform.localPosition, new Vector3(base.transform.localPosition.x, 0f, base.transform.localPosition.z), 0.5f);
			dandelionController.FloatAway();
			yield return new WaitForSeconds(1f);
			yield return StartCoroutine(JumpToChair());
			isTransiting = false;
		}

		/// <summary>
		/// Seats the character instantly with no jump or transit, for example when it is already
		/// placed in the scene.
		/// </summary>
		public void SetToChair()
		{
			isInUIFrame = false;
			base.transform.localPosition = characterChairLocalPosition;
			PlayAnimation(CharacterAnimationState.StandBy_Breathing);
			animator.SetBool("is_in_scene", true);
			isSitting = true;
		}

		/// <summary>
		/// Tweens the character to the chair position and its rotation to zero. The Euler y is
		/// first reduced modulo 360 and moved to the negative side when that side is nearer, so the
		/// turn takes the short way. For example, 300 becomes -60, which tweens to 0, while 90
		/// stays 90. The character is marked as sitting after 0.5 s.
		/// </summary>
		protected IEnumerator JumpToChair()
		{
			PlayAnimation(CharacterAnimationState.JumpToChair);
			base.gameObject.AddComponent<LDFWTweenPosition>().InitAutoDestroyComponent(base.transform.localPosition, characterChairLocalPosition, 0.3f, 0.3f);
			Vector3 modular = base.transform.localEulerAngles.Modular(360f);
			if (Mathf.Abs(modular.y - 360f) < modular.y)
			{
				modular.y -= 360f;
			}
			base.gameObject.AddComponent<LDFWTweenRotation>().InitAutoDestroyComponent(modular, Vector3.zero, 0.3f, 0.3f);
			yield return new WaitForSeconds(0.5f);
			isSitting = true;
		}

		/// <summary>
		/// The dessert's colliders are disabled and destroyed before the availability check. The
		/// dessert scale is picked by indexing dessertLocalScaleList with the current dessert
		/// type's enum value. Only the controller component is destroyed here, and the object
		/// itself is removed later by EatingCoroutine.
		/// </summary>
		public virtual bool StartEating(GardenSceneDessertPieceController dessertController)
		{
			dessertController.selfCollider.enabled = false;
			UnityEngine.Object.Destroy(dessertController.selfCollider);
			UnityEngine.Object.Destroy(dessertController.GetComponent<Collider>());
			if (isSitting && !isEating && !isDrinking)
			{
				isEating = true;
				dessertController.transform.SetParent(EatJoint);
				dessertController.transform.localPosition = Vector3.zero;
				dessertController.transform.localEulerAngles = Vector3.zero;
				dessertController.transform.localScale = dessertLocalScaleList[(int)GlobalGameState.currentDessertType];
				if (eatingIEnumerator != null)
				{
					StopCoroutine(eatingIEnumerator);
				}
				eatingIEnumerator = EatingCoroutine(dessertController.transform);
				StartCoroutine(eatingIEnumerator);
				UnityEngine.Object.Destroy(dessertController);
				return true;
			}
			return false;
		}

		/// <summary>
		/// With eatingDuration = 3, the food effect runs from 1 s to 2.5 s. At 2.5 s the dessert is
		/// destroyed and the love effect plays, and at 3 s the character is free again. The eating
		/// collider stays off for that whole time.
		/// </summary>
		private IEnumerator EatingCoroutine(Transform dessertController)
		{
			eatingCollider.enabled = false;
			PlayAnimation(CharacterAnimationState.Eat);
			yield return new WaitForSeconds(1f);
			eatFoodEffect.gameObject.SetActive(true);
			yield return new WaitForSeconds(eatingDuration - 1.5f);
			eatFoodEffect.gameObject.SetActive(false);
			loveEffect.Play();
			UnityEngine.Object.Destroy(dessertController.gameObject);
			yield return new WaitForSeconds(0.5f);
			isEating = false;
			eatingCollider.enabled = true;
			PlayAnimation(CharacterAnimationState.StandBy_Breathing);
		}

		/// <summary>
		/// StartCoroutine runs DrinkingCoroutine up to its first yield, so isDrinking is already
		/// true when this method returns true.
		/// </summary>
		public virtual bool StartDrinking(Transform teaCup)
		{
			if (isSitting && !isEating && !isDrinking)
			{
				teaCup.transform.SetParent(DrinkJoint);
				teaCup.transform.localPosition = new Vector3(0f, -0.05f, 0f);
				teaCup.transform.localEulerAngles = Vector3.zero;
				teaCup.transform.localScale = teaCupLocalScale;
				if (eatingIEnumerator != null)
				{
					StopCoroutine(eatingIEnumerator);
				}
				eatingIEnumerator = DrinkingCoroutine(teaCup);
				StartCoroutine(eatingIEnumerator);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Halfway through drinkingDuration the cup's children are destroyed. At the full duration
		/// the cup itself is destroyed, and 0.5 s later drinking ends and the collider is turned
		/// back on.
		/// </summary>
		private IEnumerator DrinkingCoroutine(Transform teaCup)
		{
			DebugLogger.Log("drinking coroutine");
			eatingCollider.enabled = false;
			PlayAnimation(CharacterAnimationState.Drink);
			isDrinking = true;
			yield return new WaitForSeconds(drinkingDuration * 0.5f);
			teaCup.DestroyAllChildren();
			yield return new WaitForSeconds(drinkingDuration * 0.5f);
			DebugLogger.Log(GetType() + ": eat ends");
			UnityEngine.Object.Destroy(teaCup.gameObject);
			yield return new WaitForSeconds(0.5f);
			isDrinking = false;
			eatingCollider.enabled = true;
			PlayAnimation(CharacterAnimationState.StandBy_Breathing);
		}

		/// <summary>
		/// Stops the feeding coroutines and destroys anything held at either joint.
		/// </summary>
		public void EndEatingAndDrinking()
		{
			if (eatingIEnumerator != null)
			{
				StopCoroutine(eatingIEnumerator);
			}
			if (drinkingIEnumerator != null)
			{
				StopCoroutine(drinkingIEnumerator);
			}
			DebugLogger.Log("EndEatingAndDrinking");
			EatJoint.DestroyAllChildren();
			DrinkJoint.DestroyAllChildren();
		}

		/// <summary>
		/// The character counts as busy while in the UI frame, during a path transit, or while
		/// eating or drinking.
		/// </summary>
		public bool IsCharacterBusy()
		{
			return isInUIFrame || isEating || isDrinking || isTransiting;
		}

		public void OnStartingDraggingFood()
		{
			if (isSitting && !isEating && !isDrinking)
			{
			}
		}

		/// <summary>
		/// Returns a seated, idle character to breathing after a drag ends.
		/// </summary>
		public void OnEndingDraggingFood()
		{
			if (isSitting && !isEating && !isDrinking)
			{
				PlayAnimation(CharacterAnimationState.StandBy_Breathing);
			}
		}

		public virtual void StartShocking()
		{
			PlayAnimation(CharacterAnimationState.Shock);
		}

		/// <summary>
		/// A request for the state already playing is ignored. The Standby trigger is reset so that
		/// a pending Standby does not override the new state. During the cooldown only the latest
		/// request is kept, and each new request replaces the one before it.
		/// </summary>
		public void PlayAnimation(CharacterAnimationState state)
		{
			if (animator != null)
			{
				if (animationCDCountDown <= 0f)
				{
					if (currentAnimatorState != state)
					{
						currentAnimatorState = state;
						animator.ResetTrigger(Extensions.GetTriggerKey(CharacterAnimationState.Standby));
						animator.SetTrigger(state.GetTriggerKey());
						PlayAnimationStateSoundEffect(state);
						animationCDCountDown = animationCDTime;
					}
				}
				else
				{
					nextAnimatorState = state;
				}
			}
		}

		private bool CheckAnimationTriggerLogic(CharacterAnimationState state)
		{
			if (state == CharacterAnimationState.Eat || state == CharacterAnimationState.Drink)
			{
				if (currentAnimatorState == CharacterAnimationState.Eat || currentAnimatorState == CharacterAnimationState.Drink || nextAnimatorState == CharacterAnimationState.Eat || nextAnimatorState == CharacterAnimationState.Drink)
				{
					return false;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// The current sound is always stopped first. While in the UI frame, only Lift is heard.
		/// Standby sounds are thinned out: when the counter is 0 the sound plays and the counter is
		/// set to 2 or 3 by Random.Range(2, 4), and each later standby entry decrements the counter
		/// silently. A state missing from the switch replays the last clip.
		/// </summary>
		public void PlayAnimationStateSoundEffect(CharacterAnimationState state)
		{
			soundAudioSource.Stop();
			if (isInUIFrame && state != CharacterAnimationState.Lift)
			{
				return;
			}
			if (state == CharacterAnimationState.StandBy_Breathing || state == CharacterAnimationState.Standby)
			{
				if (standbyAnimationStateConsecutiveEnterTime == 0)
				{
					standbyAnimationStateConsecutiveEnterTime = UnityEngine.Random.Range(2, 4);
				}
				else
				{
					standbyAnimationStateConsecutiveEnterTime--;
					return;
				}
			}
			switch (state)
			{
			case CharacterAnimationState.Eat:
				soundAudioSource.clip = SoundManager.Instance.LoadSound(eatSoundID);
				break;
			case CharacterAnimationState.Drink:
				soundAudioSource.clip = SoundManager.Instance.LoadSound(drinkSoundID);
				break;
			case CharacterAnimationState.WaitingToBeFed:
				soundAudioSource.clip = SoundManager.Instance.LoadSound(waitToEatSoundID);
				break;
			case CharacterAnimationState.Standby:
				soundAudioSource.clip = SoundManager.Instance.LoadSound(idleSoundID);
				break;
			case CharacterAnimationState.StandBy_Breathing:
				soundAudioSource.clip = SoundManager.Instance.LoadSound(idleSoundID);
				break;
			case CharacterAnimationState.Cheer:
				soundAudioSource.clip = SoundManager.Instance.LoadSound(cheerSoundID);
				break;
			case CharacterAnimationState.Lift:
				soundAudioSource.clip = SoundManager.Instance.LoadSound(pickupSoundID);
				break;
			case CharacterAnimationState.Walk:
				soundAudioSource.clip = SoundManager.Instance.LoadSound(runSoundID);
				break;
			case CharacterAnimationState.Floating:
				soundAudioSource.clip = SoundManager.Instance.LoadSound(floatSoundID);
				break;
			case CharacterAnimationState.Landing:
				soundAudioSource.clip = SoundManager.Instance.LoadSound(fallToGroundSoundID);
				break;
			case CharacterAnimationState.JumpToChair:
				soundAudioSource.clip = SoundManager.Instance.LoadSound(sitSoundID);
				break;
			case CharacterAnimationState.Shock:
				soundAudioSource.clip = SoundManager.Instance.LoadSound(shockSoundID);
				break;
			}
			soundAudioSource.Play();
		}

		/// <summary>
		/// Guards against being called before Awake has created the audio source.
		/// </summary>
		public void StopAnimationStateSoundEffect()
		{
			if (soundAudioSource != null)
			{
				soundAudioSource.Stop();
			}
		}

		/// <summary>
		/// Skips the call when no animator was found.
		/// </summary>
		public void SetAnimatorBoolean(string key, bool value)
		{
			if (animator != null)
			{
				animator.SetBool(key, value);
			}
		}
	}
}
