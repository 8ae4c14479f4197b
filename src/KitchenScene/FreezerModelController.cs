/*
 * Runs a freezer model in the kitchen scene. It wires pointer handlers onto a drag area, and while
 * the user drags it spins a turntable, plays ice and pudding effects and fades in a frost overlay.
 * All of these follow the progress of a finger-rotation tween. ResetRefrigeration must run before
 * any drag: it creates that tween and the pudding container list that OnUserDrag, PlayIceEffect
 * and PlayPuddingEffect read. OpenDoor and CloseDoor switch dragging off and on and fire animator
 * triggers. DisPlayFood, PutInFood and PutOutFood move the food plate with tweens.
 */
using UnityEngine;
using UnityEngine.UI;
using LDFW.Tweener;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using BakingCommon;
using DG.Tweening;
using System.Collections;

namespace KitchenScene
{
    /// <summary>
    /// Expects an Animator and an LDFWTweenPosition on its own GameObject, and LDFWTweenPosition
    /// plus LDFWTweenRotation components on FoodPlate.
    /// </summary>
    public class FreezerModelController : MonoBehaviour
    {
        /// <summary>
        /// Set true by Awake and CloseDoor and false by OpenDoor and ForbidDrag; OnUserDown and
        /// OnUserDrag do nothing while it is false.
        /// </summary>
        public bool IsAllowDrag;
        public Transform FoodPlate;
        public GameObject FoodPlateObj;
        public Transform Finger;
        public Transform Turntable;
        public Transform BingDongTransform;
        /// <summary>
        /// True only while the pointer moved more than 2 pixels since the previous drag event;
        /// cleared on a small move or at drag end.
        /// </summary>
        public bool isDrag;
        public ParticleSystem coldAirEffct;
        public ParticleSystem IceCacheEffct;
        public ParticleSystem BlueEffect;
        public ParticleSystem RedEffect;

        public IndicationController circleIndication;
        public Transform machine;
        public Transform nozzle;

        private Material freezerMat;
        private Animator animator;

        private Vector3 foodPlateTargetPos;
        private Quaternion foodPlateTargetRotate;
        /// <summary>
        /// The finger sweeps from the left angle to the right one over the refrigeration time, so
        /// its rotation shows freezing progress.
        /// </summary>
        Vector3 fingerLeftAngle = new Vector3(0, 0, -175);
        Vector3 fingerRightAngle = new Vector3(0, 0, -5);
        private Vector3 turntableScale;
        private float rotateSpeed;
        /// <summary>
        /// Created in ResetRefrigeration; its current percentage is read as freezing progress for
        /// the frost alpha, ice effect and pudding level.
        /// </summary>
        private LDFWTweenBase fingerTweener;
        private Vector3 lastMousePosition;
        private List<PuddingContainerController> puddingContainerControllerList;
        private AudioSource iceEffectSound;
        private AudioSource iceEffectSound2;
        /// <summary>
        /// Makes the "cold" trigger fire only on the first real drag, because nothing shown resets
        /// it to false.
        /// </summary>
        private bool isCold = false;
        /// <summary>
        /// The machine and nozzle values are saved in Awake so OnUserUp can undo the enlargement
        /// made on press.
        /// </summary>
        private Vector3 machineScale;
        private Vector3 nozzleScale;
        private Vector3 nozzlePosition;

        void Awake()
        {
            animator = GetComponent<Animator>();

            IsAllowDrag = true;
            Finger.localEulerAngles = fingerLeftAngle;
            // Keeps the plate's placed pose as the target for PutInFood, then moves the plate far
            // up out of view.
            foodPlateTargetPos = FoodPlate.localPosition;
            foodPlateTargetRotate = FoodPlate.localRotation;
            FoodPlate.position = new Vector3(0f, 100f, 0);
            turntableScale = Turntable.localScale;
            machineScale = machine.localScale;
            nozzleScale = nozzle.localScale;
            nozzlePosition = nozzle.localPosition;

            // Reading material gives this renderer its own instance, so the shader and alpha
            // changes stay on this model; alpha 0 starts the frost hidden.
            freezerMat = BingDongTransform.GetComponent<SkinnedMeshRenderer>().material;
            freezerMat.shader = Shader.Find("Talmenix/Cutout/Color Soft Edge Unlit");
            freezerMat.color = new Color(1, 1, 1, 0);
        }

        public Transform GetFoodResultParent()
        {
            // Returns null when nothing has been placed on the plate.
            if (FoodPlate.childCount == 0)
                return null;
            return FoodPlate.GetChild(0);
        }
        public List<IFreezerModel> GetFreezerModelControllers()
        {
            // Needs FoodPlate to have a first child; entries are null for children that lack an
            // IFreezerModel component.
            List<IFreezerModel> csvList = new List<IFreezerModel>();
            Transform csvGameObject = GetFoodResultParent();
            for (int i = 0; i < csvGameObject.childCount; i++)
                csvList.Add(csvGameObject.GetChild(i).GetComponent<IFreezerModel>());
            return csvList;
        }

        /// <summary>
        /// 开始制冷流程
        /// </summary>
        /// <param name="draggingCollider">拖拽区域</param>
        /// <param name="rotateSpeed">拖动时的转动速度</param>
        /// <param name="duraintime">制冷时间</param>
        public LDFWTweenBase ResetRefrigeration(Transform draggingCollider, float rotateSpeed, float duraintime)
        {
            // Stored for OnUserDrag, which turns by this many degrees per second of frame time.
            this.rotateSpeed = rotateSpeed;
            // Assigning the delegates replaces any handlers set by an earlier call on the same
            // collider.
            EventTriggerListener eLis = EventTriggerListener.Get(draggingCollider.gameObject);
            eLis.onDown = OnUserDown;
            eLis.onUp = OnUserUp;
            eLis.onDrag = OnUserDrag;
            eLis.onDragEnd = OnUserDragEnd;
            //冻结动画
            fingerTweener = Finger.gameObject.AddComponent<LDFWTweenRotation>().Init(fingerLeftAngle, fingerRightAngle, duraintime);
            PlayRedEffct(true);

            // Rebuilds the list from the plate's first child; every child must carry a
            // PuddingContainerController and is told refrigeration has begun.
            puddingContainerControllerList = new List<PuddingContainerController>();
            Transform csvGameObject = FoodPlate.GetChild(0);
            int childCount = csvGameObject.childCount;
            for (int i = 0; i < childCount; i++)
            {
                PuddingContainerController puddingContainerController = csvGameObject.GetChild(i).GetComponent<PuddingContainerController>();
                puddingContainerControllerList.Add(puddingContainerController);
                puddingContainerController.OnRefrigenerationStart();
            }
            return fingerTweener;
        }

        void OnUserDown(PointerEventData eventData)
        {
            if (IsAllowDrag)
            {
                // Enlarges by 10% of the current scale and moves the nozzle; OnUserUp restores the
                // saved values.
                machine.localScale *= 1.1f;
                nozzle.localScale *= 1.1f;
                nozzle.localPosition = new Vector3(-0.38f, 0.374f, 0);
                Singleton<SoundManager>.Instance.PlaySound("03013", 0, true);
            }
        }

        void OnUserUp(PointerEventData eventData)
        {
            machine.localScale = machineScale;
            nozzle.localScale = nozzleScale;
            nozzle.localPosition = nozzlePosition;
        }

        void OnUserDrag(PointerEventData eventData)
        {
            if (!IsAllowDrag)
                return;
            // Example: a move from (100,100) to (101,101) is about 1.41 pixels, so isDrag goes
            // false and nothing turns or freezes.
            if (Vector3.Distance(Input.mousePosition, lastMousePosition) > 2)
            {
                isDrag = true;
                if (!isCold)
                {
                    animator.SetTrigger("cold");
                    isCold = true;
                }
                SetColdAnim(true);
                // Example: rotateSpeed 180 with a 0.02 s frame turns the turntable 3.6 degrees
                // about its z axis.
                Turntable.transform.Rotate(Vector3.forward, Time.deltaTime * rotateSpeed);
                PlayIceEffect();
                PlayPuddingEffect();
                // Frost alpha equals tween progress, so the overlay fades in as the finger
                // advances.
                freezerMat.color = new Color(1, 1, 1, fingerTweener.GetCurrentPercentage());
            }
            else
            {
                isDrag = false;
            }
            // Stored on every drag event, so the threshold measures only the movement since the
            // last event.
            lastMousePosition = Input.mousePosition;
        }

        public void ForbidDrag()
        {
            IsAllowDrag = false;
        }

        public float SetOverAnim()
        {
            // The returned 1 is a fixed wait time for the caller, not read from the tween.
            GetComponent<LDFWTweenPosition>().Play();
            //关门音效
            Singleton<SoundManager>.Instance.PlaySound("02008", 0, true);
            return 1f;
        }

        void OnUserDragEnd(PointerEventData eventData)
        {
            isDrag = false;
        }

        public void PlayIceEffect(bool delayOff = true)
        {
            // Acts only once freezing has progressed and the particles are not already playing;
            // delayOff true uses the 0.2 s burst coroutine.
            if (fingerTweener.GetCurrentPercentage() > 0 && !IceCacheEffct.isPlaying)
            {
                if (!delayOff)
                {
                    IceCacheEffct.Play();
                }
                else
                {
                    StartCoroutine(IceEffect());
                }
            }
        }
        public void StopIceEffect()
        {
            IceCacheEffct.Stop();
        }

        IEnumerator IceEffect()
        {
            // The looping audio source is created once and replayed on later bursts.
            if (iceEffectSound == null)
            {
                iceEffectSound = Singleton<SoundManager>.Instance.PlaySoundSource("03034", true);
            }
            else
            {
                iceEffectSound.Play();
            }
            IceCacheEffct.Play();
            yield return new WaitForSeconds(0.2f);
            // Pausing leaves the particles in place; the cold animation bool is cleared after each
            // burst until the next drag sets it again.
            IceCacheEffct.Pause();
            iceEffectSound.Stop();
            SetColdAnim(false);
        }

        public void PlayColdAirEffect()
        {
            coldAirEffct.Play();
            Singleton<SoundManager>.Instance.PlaySound("03035", 0, true);
        }

        /// <summary>
        /// 显示蓝色粒子(停电效果)
        /// </summary>
        /// <param name="isPlay"></param>
        public void PlayBlueEffct(bool isPlay)
        {
            if (isPlay && !BlueEffect.isPlaying)
            {
                BlueEffect.Play();
            }
            // Stop also runs when the effect is already stopped, since only the paused state skips
            // it.
            if (!isPlay && !BlueEffect.isPaused)
            {
                BlueEffect.Stop();
            }
        }
        /// <summary>
        /// 显示红色粒子(启动效果)
        /// </summary>
        /// <param name="isPlay"></param>
        public void PlayRedEffct(bool isPlay)
        {
            if (isPlay && !RedEffect.isPlaying)
            {
                RedEffect.Play();
            }
            if (!isPlay && !RedEffect.isPaused)
            {
                RedEffect.Stop();
            }
        }

        public void PlayPuddingEffect()
        {
            // Relies on ResetRefrigeration having filled the list.
            foreach (PuddingContainerController item in puddingContainerControllerList)
            {
                item.SetRefrigenerationLevel(fingerTweener.GetCurrentPercentage());
            }
        }

        /// <summary>
        /// 展示成品
        /// </summary>
        /// <param name="resultParent"></param>
        public void DisPlayFood(Transform resultParent)
        {
            // Puts the result on the plate at a small offset, resets the plate to its tweens'
            // start pose, then slides it in.
            resultParent.SetParent(FoodPlate);
            resultParent.transform.localPosition = new Vector3(0, 0, 0.0368f);
            resultParent.transform.localEulerAngles = Vector3.zero;

            LDFWTweenPosition foodTween = FoodPlate.GetComponent<LDFWTweenPosition>();
            FoodPlate.localPosition = foodTween.fromValue;
            LDFWTweenRotation rotateTween = FoodPlate.GetComponent<LDFWTweenRotation>();
            FoodPlate.localEulerAngles = rotateTween.fromValue;
            FoodPlateObj.SetActive(true);
            FoodPlate.GetComponent<LDFWTweenPosition>().Play();
        }

        /// <summary>
        /// 放入成品
        /// </summary>
        public void PutInFood()
        {
            Sequence seq = DOTween.Sequence();
            seq.Append(FoodPlate.DOLocalMove(foodPlateTargetPos, 1.0f));
            // Inserting at time 0 runs the rotation alongside the 1 second move instead of after
            // it.
            seq.Insert(0, FoodPlate.DOLocalRotateQuaternion(foodPlateTargetRotate, 1));
            seq.SetEase(Ease.Linear);
            //开门音效
            Singleton<SoundManager>.Instance.PlaySound("03025", 0, true);
        }

        /// <summary>
        /// 取出成品
        /// </summary>
        public float PutOutFood()
        {
            LDFWTweenBase localMoveTween = FoodPlate.GetComponent<LDFWTweenPosition>();
            // Starts the move from wherever the plate is now; rotation plays backwards, and the
            // duration is returned so the caller can wait.
            localMoveTween.fromValue = FoodPlate.localPosition;
            localMoveTween.Play();
            FoodPlate.GetComponent<LDFWTweenRotation>().PlayReverse();
            //关门音效
            Singleton<SoundManager>.Instance.PlaySound("03025", 0, true);
            return localMoveTween.duration;
        }

        /// <summary>
        /// 播放冰箱制冷动画
        /// </summary>
        /// <param name="state"></param>
        public void SetColdAnim(bool state)
        {
            animator.SetBool("isCold", state);
        }

        /// <summary>
        /// 开门动画
        /// </summary>
        public void OpenDoor(bool isFirstOpen)
        {
            // On later opens the frost material switches shader; the first open keeps the cutout
            // shader.
            if (isFirstOpen == false)
            {
                freezerMat.shader = Shader.Find("Talmenix/Unlit/Texture");
            }
            // Dragging stays blocked while the door is open; CloseDoor enables it again.
            IsAllowDrag = false;
            animator.SetTrigger("open");
            coldAirEffct.Stop();
            //开门音效
            Singleton<SoundManager>.Instance.PlaySound("03032", 0.2f, true);
        }
        /// <summary>
        /// 关门动画
        /// </summary>
        public void CloseDoor()
        {
            IsAllowDrag = true;
            animator.SetTrigger("close");
            //关门音效
            Singleton<SoundManager>.Instance.PlaySound("03033", 0.2f, true);
        }
    }
}
