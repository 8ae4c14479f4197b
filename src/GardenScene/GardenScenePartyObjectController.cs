/*
 * Makes a party doll react to input. A pointer press fires the Animator "click" trigger. When
 * canMove is set and a CharacterController enters its trigger, the doll is pushed 0.2 units away
 * from that collider and then tweened back to where it stood at Awake. Both moves reuse the single
 * LDFWTweenWorldPosition added in Awake, so a new contact pauses that tween and restarts it from
 * the doll's current position.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using UnityEngine.Events;
using LDFW.Tweener;

namespace GardenScene
{
    /// <summary>
    /// 玩偶控制器类
    /// </summary>
    public class GardenScenePartyObjectController : MonoBehaviour, IPointerDownHandler
    {
        public bool canMove;

        private Animator animatorController;
        private LDFWTweenWorldPosition positionTweener;
        private Vector3 initialPosition;
        /// <summary>
        /// Speed in units per second, turned into tween durations. The 0.2 push takes 0.2 / 0.15 ≈
        /// 1.33 s.
        /// </summary>
        private float movingSpeed = 0.15f;

        private Vector3 distanceVector;
        private CharacterController targetCharacterController;

        private void Awake()
        {
            animatorController = GetComponent<Animator>();
            // The home position is captured once. Every return tween targets it, however many
            // pushes happen.
            initialPosition = transform.position;
            positionTweener = gameObject.AddComponent<LDFWTweenWorldPosition>();
        }

        /// <summary>
        /// 玩偶被点击时
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerDown(PointerEventData eventData)
        {
            if (animatorController != null)
                animatorController.SetTrigger("click");
        }

        /// <summary>
        /// 玩偶触发时
        /// </summary>
        /// <param name="collider"></param>
        public void OnTriggerEnter(Collider collider)
        {
            if (canMove && collider.GetComponent<CharacterController>() != null)
            {
                targetCharacterController = collider.GetComponent<CharacterController>();
                if (targetCharacterController == null)
                    return;
                // Points from the collider to the doll. Only its direction is used, since it is
                // normalised before the push.
                distanceVector = transform.position - collider.transform.position;
                // Stops any push or return that is running before the shared tweener is set up
                // again from the current position.
                positionTweener.PauseTweener();
                MoveObjectAwayFromPosition(collider.transform.position);
            }
        }

        /// <summary>
        /// 移动玩偶
        /// </summary>
        /// <param name="colliderWorldPosition"></param>
        public void MoveObjectAwayFromPosition(Vector3 colliderWorldPosition)
        {
            // Ends 0.2 units along distanceVector from the current position. For example, a doll
            // at (1,0,0) hit from (0,0,0) ends at (1.2,0,0) after 1.33 s, and the end event then
            // starts the return.
            positionTweener.InitWithEndEvent(transform.position, transform.position + distanceVector.normalized * 0.2f, 0.2f / movingSpeed, 0, () =>
            {
                MoveObjectIntoInitialPosition();
            }, true);
        }

        /// <summary>
        /// 移送玩偶回到初始位置
        /// </summary>
        public void MoveObjectIntoInitialPosition()
        {
            // The duration grows with the remaining distance, so the return also runs at 0.15
            // units/s. From 0.2 away it takes 1.33 s, and already at home it takes 0.
            positionTweener.Init(transform.position, initialPosition, (transform.position - initialPosition).magnitude / movingSpeed, 0, true);
        }
    }
}
