/*
 * An animator state behaviour that tells the single DoughBallController to end rolling when its
 * state exits.
 */
using UnityEngine;

namespace KitchenScene
{
    public class DoughBallState : StateMachineBehaviour
    {
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator, stateInfo, layerIndex);
            DoughBallController.Instance.EndAnimation();
        }
    }
}
