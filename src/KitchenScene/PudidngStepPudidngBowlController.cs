/*
 * Models a bowl that pours while the pointer is held on it instead of following the pointer. A
 * press starts the pouring effects and the Pickup animation, and a release stops them and plays
 * Putdown. Meanwhile, Update adds frame time to currentPouringTime whenever dragging and pouring
 * are both on.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace KitchenScene
{
    /// <summary>
    /// 布丁碗控制器类
    /// </summary>
    public class PudidngStepPudidngBowlController : CondimentIngredientBaseV2
    {
        public Animator animator;
        
        /// <summary>
        /// 用于检测添加配料的时长
        /// </summary>
        protected void Update()
        {
            if (canDrag && isDragging && isPouring)
            {
                currentPouringTime += Time.deltaTime;
            }
        }

        /// <summary>
        /// This override is empty, so pointer movement has no effect on the bowl.
        /// </summary>
        public override void OnDrag(PointerEventData eventData)
        {
            
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            // The isDragging check stops a second press from restarting the pickup.
            if (canDrag && !isDragging)
            {
                isDragging = true;
                initialPosition = transform.position;
                PlayCondimentTweeners(draggingCondimentPosition, draggingCondimentRotation, draggingCondimentScale,
                    condimentTweenerPlayTime);
                SwitchPouringParticlesAndSound(true);
                animator.SetTrigger("Pickup");
            }
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            if (canDrag && isDragging)
            {
                SwitchPouringParticlesAndSound(false);
                OnPointerUpPausePouring();
                animator.SetTrigger("Putdown");
            }
        }
        
        /// <summary>
        /// A release here only pauses pouring; it does not end it.
        /// </summary>
        protected override void OnPointerUpEndPouring()
        {
            //抬起停止
            OnPointerUpPausePouring();
        }
    }
}
