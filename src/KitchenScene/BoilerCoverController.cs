/*
 * Lets the user turn a cover by dragging its collider, springs it back afterwards, and opens or
 * closes the cover with tweens. Pointer down, drag and up events from the listener on ColliderObj
 * drive a small state machine. isDragging marks an active press, isRotate records that the object
 * actually turned, and isResetting blocks input while ResetBoilerCover turns it back. isOpen and
 * stepOver stop dragging entirely, and OpenCover refuses to run while a rotation is pending. Reset
 * supplies rotateSpeed and the per-drag callback; until it is called rotateSpeed is zero and drags
 * turn nothing.
 */
using System;
using System.Collections;
using UnityEngine;
using DG.Tweening;
namespace KitchenScene
{
    public class BoilerCoverController : MonoBehaviour
    {
        public Transform ColliderObj;
        public Transform Cover;
        public bool IsDrag = false;		//辣锅盖是否正在被拖拽  true:是
        float rotateSpeed;					//盖子旋转速度
        EventTriggerListener eventTriggerListener;
        /// <summary>
        /// Set once a drag has actually turned the object and cleared only when ResetBoilerCover
        /// finishes; while it is set, OpenCover returns false.
        /// </summary>
        private bool isRotate;
        public bool isOpen;
        /// <summary>
        /// While true, drags are ignored; Reset clears it and SetStepOver sets it directly.
        /// </summary>
        public bool stepOver;
        public bool isDragging;
        System.Action onDragHandle;
        /// <summary>
        /// Pointer position at the previous drag event, used to tell real movement from a
        /// stationary hold.
        /// </summary>
        Vector3 lastMousePosition;
        bool isResetting;
        /// <summary>
        /// Looping drag sound, replaced with a fresh source whenever it is missing or has stopped;
        /// it is stopped when the pointer stalls, on reset and in ProcessOver.
        /// </summary>
        public AudioSource drggingAudio;

        void Awake()
        {
            isRotate = false;
            isOpen = false;
            isDragging = false;
            InitEvent();
        }

        void InitEvent()
        {
            // The delegates are assigned rather than added, so calling InitEvent again from Reset
            // replaces the handlers instead of stacking them.
            eventTriggerListener = EventTriggerListener.Get(ColliderObj.gameObject);
            eventTriggerListener.onDown = new EventTriggerListener.VoidDelegate(OnUserDown);
            eventTriggerListener.onDrag = new EventTriggerListener.VoidDelegate(OnUserDrag);
            eventTriggerListener.onUp = new EventTriggerListener.VoidDelegate(OnUserUp);
        }

        public void Reset(float rotateSpeed, Action onDragHandle)
        {
            isRotate = false;
            stepOver = false;
            // Degrees per second, used both for drag turning and for the spring-back.
            this.rotateSpeed = rotateSpeed;
            this.onDragHandle = onDragHandle;
            isResetting = false;

            InitEvent();
        }

        void OnUserDown(UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (!isDragging || !isResetting)
            {
                isDragging = true;
            }
        }

        void OnUserDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (isDragging)
            {
                if (isOpen || stepOver || isResetting)
                {
                    return;
                }

                // Only movement of more than 2 pixels since the last drag event counts. Each such
                // event turns the object by deltaTime * rotateSpeed degrees about world X; for
                // example, 300 at 60 fps gives 5 degrees per event. The turn therefore depends on
                // how many moving events arrive, not on how far the pointer moved.
                if(Vector3.Distance(Input.mousePosition , lastMousePosition) > 2.0f)
                {
                    isRotate = true;
                    IsDrag = true;
                    transform.Rotate(Vector3.right, Time.deltaTime * rotateSpeed, Space.World);

                    if (onDragHandle != null)
                    {
                        onDragHandle();
                    }

                    if (drggingAudio == null || !drggingAudio.isPlaying)
                    {
                        drggingAudio = BakingCommon.Singleton<SoundManager>.Instance.PlaySoundSource("05015_1",true);
                    }
                }
                else
                {
                    // A stalled pointer clears IsDrag and silences the loop but keeps isDragging,
                    // so moving again resumes turning.
                    IsDrag = false;
                    if (drggingAudio != null)
                    {
                        drggingAudio.Stop();
                    }
                }

                lastMousePosition = Input.mousePosition;
            }
        }

        void OnUserUp(UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (isDragging)
            {
                IsDrag = false;
                isDragging = false;

                // Springs back only if the drag actually turned the object and no reset is already
                // running.
                if (isRotate && !isResetting)
                {
                    StartCoroutine(ResetBoilerCover());
                }
            }
        }

        IEnumerator ResetBoilerCover()
        {
            if (drggingAudio != null)
            {
                drggingAudio.Stop();
            }

            isResetting = true;
            // Keeps turning in the same direction as the drag, round towards the rest pose, until
            // the quaternion's x component is within 0.05. For a pure X rotation that is about 5.7
            // degrees either side of rest.
            while (Mathf.Abs(transform.localRotation.x) > 0.05f)
            {
                transform.Rotate(Vector3.right, Time.deltaTime * rotateSpeed, Space.World);
                yield return null;
            }
            isRotate = false;
            isResetting = false;
            yield return null;
        }

        public void ProcessOver()
        {
            if (drggingAudio != null)
            {
                drggingAudio.Stop();
            }
            // Starts the spring-back without checking isRotate, so it runs even if nothing was
            // dragged.
            StartCoroutine(ResetBoilerCover());
        }

        /// <summary>
        /// 打开辣锅盖
        /// </summary>
        public bool OpenCover()
        {
            if (isRotate)
            {
                return false;
            }

            isOpen = true;
            // Swings the cover to -60 degrees about local Z over 0.8 s. isOpen is set at once, so
            // drags stop immediately.
            Cover.DOLocalRotateQuaternion(Quaternion.Euler(new Vector3(0, 0, -60)), 0.8f).SetEase(Ease.OutBounce);
            BakingCommon.Singleton<SoundManager>.Instance.PlaySound("05011");
            return true;
        }

        /// <summary>
        /// 关辣锅盖
        /// </summary>
        public void CloseCover()
        {
            Cover.DOLocalRotateQuaternion(Quaternion.identity, 0.7f).SetEase(Ease.InCirc);
            BakingCommon.Singleton<SoundManager>.Instance.PlaySound("05014");
            // isOpen stays true until the 0.7 s close tween ends, which keeps drags blocked during
            // the animation.
            StartCoroutine(SetCoverState(0.7f,false));
        }

        IEnumerator SetCoverState(float animTime,bool openState)
        {
            yield return new WaitForSeconds(animTime);
            isOpen = openState;
        }

        //主动设置步骤完成
        public void SetStepOver(bool booleon)
        {
            stepOver = booleon;
        }
    }
}
