/*
 * Lets the player drag a condiment onto target colliders and pour it there. Each drag event
 * raycasts the pointer against the targets. Entering a target tweens the condiment child into its
 * pouring pose and starts particles and looped sound after a delay. Leaving a target reverts the
 * pose and stops the effects. Update adds pouring time while dragging and pouring, and eases the
 * object toward the latest drag point. On release, progress above 1 flies the object off, and
 * anything less returns it to where it was picked up. Awake resolves the collider, the condiment
 * child, the camera, the tweeners and the audio. canDrag starts false, so it must be set before
 * input has any effect.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using BakingCommon;
using UnityEngine.EventSystems;
using LDFW.Tweener;

namespace KitchenScene {
  /// <summary>
  /// Payload holding a single pour flag, set only through the constructor.
  /// </summary>
  public class CondimentPourEventArgs : EventArgs {
    public bool Pour { get; private set; }
    
    public CondimentPourEventArgs (bool pour) {
      Pour = pour;
    }
  }

  public partial class CondimentIngredientBaseV2 : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler {
    public Collider selfCollider;
    public Collider[] targetColliderList;
    public ParticleSystem[] pouringParticleList;
    /// <summary>
    /// Awake zeroes this, and neither release path resets it, so pouring time carries across
    /// separate drags of the same object.
    /// </summary>
    public float currentPouringTime;
    /// <summary>
    /// Divisor of GetCurrentProgress, so with 2 seconds, progress passes 1 once just over two
    /// seconds of pouring have accumulated.
    /// </summary>
    public float puringDuration = 2.0f;

    public Transform condiment;
    /// <summary>
    /// Rest pose of the condiment child, captured in Awake and restored by OnPointerUpPausePouring.
    /// </summary>
    protected Vector3 initialCondimentPosition = Vector3.zero;
    protected Vector3 initialCondimentRotation = Vector3.zero;
    protected Vector3 initialCondimentScale = Vector3.one;
    // 拖拽状态下酱料spine角色动画的localPosition&localRotation&localScale (draggingCondimentPosition就是draggingCondimentEntity局部坐标系的坐标)
    public Vector3 draggingCondimentPosition = Vector3.zero;
    public Vector3 draggingCondimentRotation = Vector3.zero;
    public Vector3 draggingCondimentScale = Vector3.one;
    // 倒酱料状态下酱料spine角色动画的localPosition&localRotation&localScale (pouringCondimentPosition就是pouringCondimentEntity局部坐标系的坐标)
    public Vector3 pouringCondimentPosition = Vector3.zero;
    public Vector3 pouringCondimentRotation = Vector3.zero;
    public Vector3 pouringCondimentScale = Vector3.one;

    /// <summary>
    /// World position at pointer down, which the pause path tweens back to.
    /// </summary>
    protected Vector3 initialPosition = Vector3.zero;

    /// <summary>
    /// Captured at each press and scaled by the multiplier for the drag depth, so 10 units away
    /// gives a drag plane 8 units from the camera.
    /// </summary>
    protected float distanceToCamera;
    public float distanceToCameraMultiplier = 0.8f;
    public float draggingCircleRadius = 0.2f;

    public bool canDrag;
    public bool isDragging;
    /// <summary>
    /// isPrePouring covers the wait between requesting a pour and the delayed switch-on, and
    /// isPouring is set after it; both false means no pour.
    /// </summary>
    public bool isPouring;
    public bool isPrePouring;
    // 拖拽时候是在拖拽缩小的圆圈，画布是按屏幕尺寸缩放得到的，所以射线需要反应的相机是主相机
    protected Camera mainCamera;

    public float condimentTweenerPlayTime = 0.5f;

    protected LDFWTweenPosition condimentPositionTweener;
    protected LDFWTweenRotation condimentRotationTweener;
    protected LDFWTweenScale condimentScaleTweener;
    /// <summary>
    /// Moves this object's own world position, while the three tweeners above move only the
    /// condiment child's local values.
    /// </summary>
    protected LDFWTweenWorldPosition transformWorldPositionTweener;

    public string pouringSoundID;
    protected AudioSource pouringAudioSource;

    public Vector3 flyOffVector = Vector3.one;

    public bool autoDestroy;
    /// <summary>
    /// Latest world drag point, written by OnDrag and approached in Update.
    /// </summary>
    private Vector3 targetPosition;

    protected void Awake() {
      // Overrides any inspector value, so destruction after fly-off is on unless changed after
      // Awake.
      autoDestroy = true;
      // 酱料可拖拽状态
      canDrag = false;
      if (selfCollider == null) {
        selfCollider = GetComponent<Collider>();
      }

      if (condiment == null) {
        // Either an assigned condiment or a child named Condiment is needed, because the next
        // lines read its transform.
        condiment = transform.Find("Condiment");
      }

      if (BaseCameraController.currentCameraController != null) {
        mainCamera = BaseCameraController.currentCameraController.camera;
      } else {
        mainCamera = Camera.main;
      }
      initialCondimentPosition = condiment.localPosition;
      initialCondimentRotation = condiment.localEulerAngles;
      initialCondimentScale = condiment.localScale;
      currentPouringTime = 0;
      /* Tweeners 初始化 begin */
      GameObject condimentTweeners = new GameObject("CondimentTweeners");
      condimentTweeners.transform.SetParent(transform);
      condimentPositionTweener = condimentTweeners.AddComponent<LDFWTweenPosition>();
      condimentRotationTweener = condimentTweeners.AddComponent<LDFWTweenRotation>();
      condimentScaleTweener = condimentTweeners.AddComponent<LDFWTweenScale>();
      condimentPositionTweener.targetTransform = condiment;
      condimentRotationTweener.targetTransform = condiment;
      condimentScaleTweener.targetTransform = condiment;
      transformWorldPositionTweener = gameObject.AddComponent<LDFWTweenWorldPosition>();
      /* Tweeners 初始化 end */
      pouringAudioSource = gameObject.AddComponent<AudioSource>();
      // The clip is loaded once here, so pouringSoundID must already be set; looping keeps it
      // playing until SwitchPouringParticlesAndSound(false) stops it.
      pouringAudioSource.clip = SoundManager.Instance.LoadSound(pouringSoundID);
      pouringAudioSource.loop = true;
      pouringAudioSource.playOnAwake = false;
    }

    protected void Update() {
      // The pre-pour delay adds no time, because isPouring only turns true when the delayed
      // switch-on runs.
      if (canDrag && isDragging && isPouring) {
        currentPouringTime += Time.deltaTime;
      }
      if (isDragging) {
        // 酱料要平移的话，平移值在x-y平面上，这个平移值是转化到场景当中应该平移的基于圆圈中心的世界坐标差值
        transform.position = new Vector3(Mathf.Lerp(transform.position.x, targetPosition.x, 0.5f), Mathf.Lerp(transform.position.y, targetPosition.y, 0.5f), Mathf.Lerp(transform.position.z, targetPosition.z, 0.5f));
      }
    }

    public virtual void OnPointerDown(PointerEventData eventData) {
      if (canDrag && !isDragging) {
        // 关闭碰撞盒防止碰撞触发Drag
        selfCollider.enabled = false;
        isDragging = true;
        initialPosition = transform.position;

        distanceToCamera = (mainCamera.transform.position - transform.position).magnitude;
        // Runs the drag logic at once, so the target point and pose respond on press without
        // waiting for pointer motion.
        OnDrag(eventData);
      }
    }

    public virtual void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData) {
      if (canDrag && isDragging) {
        // Stops effects before branching, so both the end and the pause paths start silent.
        SwitchPouringParticlesAndSound(false);
        // 增加判断是否倒酱料操作已经完成，是则Drop，否则不drop
        if (GetCurrentProgress() > 1) {
          OnPointerUpEndPouring();
        } else {
          OnPointerUpPausePouring();
        }
      }
    }

    public virtual void OnDrag(PointerEventData eventData) {
      if (canDrag && isDragging) {
        Vector2 direction = Vector2.zero;
        // 判断射线检测
        bool raycastResult = CheckRaycast(eventData.position, targetColliderList, out direction);
        // 如果没有正在倒酱料或者正在pre倒酱料并且射线判断结果为true
        if (raycastResult && !isPouring && !isPrePouring) {
          // Runs only when the pointer enters a target while idle, so repeated drag events over
          // the target don't restart the tween.
          PlayCondimentTweeners(pouringCondimentPosition, pouringCondimentRotation, pouringCondimentScale, condimentTweenerPlayTime);
          SwitchPouringParticlesAndSound(true);
        } else if (!raycastResult) {
          // 射线判断结果为false，如果当前是正在倒酱料或者正在pre倒酱料
          if (isPouring || isPrePouring) {
            PlayCondimentTweeners(draggingCondimentPosition, draggingCondimentRotation, draggingCondimentScale, condimentTweenerPlayTime);
            SwitchPouringParticlesAndSound(false);
          }
        }
        // Screen x and y with a depth of distanceToCamera times the multiplier.
        targetPosition = mainCamera.ScreenToWorldPoint(new Vector3(direction.x, direction.y, distanceToCamera * distanceToCameraMultiplier));
      }
    }

    protected virtual void OnPointerUpEndPouring() {
      // 关闭碰撞盒防止碰撞触发Drag
      selfCollider.enabled = false;
      // Moves by flyOffVector in 0.5 seconds, then destroys the object only if autoDestroy is
      // true.
      transformWorldPositionTweener.InitWithEndEvent(transform.position, transform.position + flyOffVector, 0.5f, 0f, () => {
        if (autoDestroy) {
          Destroy(gameObject);
        }
      });
    }

    protected virtual void OnPointerUpPausePouring() {
      // 放酱料的时候让酱料动画变回来
      PlayCondimentTweeners(initialCondimentPosition, initialCondimentRotation, initialCondimentScale, condimentTweenerPlayTime);
      // The root returns in 0.2 seconds while the pose uses condimentTweenerPlayTime; isDragging
      // clears only at the end, so presses during the return are ignored.
      transformWorldPositionTweener.InitWithEndEvent(transform.position, initialPosition, 0.2f, 0f, () => {
        // Enable碰撞盒子
        selfCollider.enabled = true;
        isDragging = false;
      });
    }

    protected void PlayCondimentTweeners(Vector3 targetLocalPosition, Vector3 targetLocalRotation, Vector3 targetLocalScale, float duration) {
      // 酱料倒出来的动画
      condimentPositionTweener.Init(condiment.localPosition, targetLocalPosition, duration, 0f, true);
      // Rotation starts from the tweener's own current value, while position and scale start from
      // the transform.
      condimentRotationTweener.Init(condimentRotationTweener.GetCurrentValue(), targetLocalRotation, duration, 0f, true);
      condimentScaleTweener.Init(condiment.localScale, targetLocalScale, duration, 0f, true);
    }

    /// <summary>
    /// 开启或者关闭倒出酱料的粒子特效和倒出声音。
    /// </summary>
    /// <param name="state">True即为开启，false即为关闭粒子和声音。</param>
    protected void SwitchPouringParticlesAndSound(bool state, bool isFromRestingPosition = false) {
      if (state && !isPouring && !isPrePouring) {
        isPrePouring = true;
        // Clears any pending switch-on so only one is scheduled.
        CancelInvoke("SwitchOnPouringParticlesAndSound");
        if (isFromRestingPosition) {
          Invoke("SwitchOnPouringParticlesAndSound", condimentTweenerPlayTime);
        } else {
          Invoke("SwitchOnPouringParticlesAndSound", condimentTweenerPlayTime);
        }
      } else if (!state) {
        // Turning off when idle does nothing; cancelling the pending switch-on means leaving
        // before the delay never starts the effects.
        if (isPouring || isPrePouring) {
          CancelInvoke("SwitchOnPouringParticlesAndSound");
          isPouring = false;
          isPrePouring = false;
          pouringAudioSource.Stop();
          foreach (ParticleSystem particle in pouringParticleList) {
            particle.Stop();
          }
        }
      }
    }

    protected void SwitchOnPouringParticlesAndSound() {
      isPouring = true;
      isPrePouring = false;
      // 倒出声音
      if (!pouringAudioSource.isPlaying) {
        pouringAudioSource.Play();
      }
      foreach (ParticleSystem particle in pouringParticleList) {
        particle.Play();
      }
    }

    /// <summary>
    /// 从0到1表示倒入酱料的过程完成度，大于1为可以上菜或者碰撞给蛋糕
    /// </summary>
    /// <returns>The current progress.</returns>
    public float GetCurrentProgress() {
      // For example, 1.5 seconds poured over a duration of 2 gives 0.75.
      return currentPouringTime / puringDuration;
    }
  }
}
