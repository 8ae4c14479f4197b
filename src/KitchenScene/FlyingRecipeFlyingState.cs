/*
 * An animator state behaviour that, when its state is exited, runs the base exit logic and then
 * tells the FlyingRecipeController singleton the recipe has dropped.
 */
using UnityEngine;
using UnityEngine.Animations;
using XLua;
namespace KitchenScene
{
    public class FlyingRecipeFlyingState : StateMachineBehaviour
    {
        public FlyingRecipeFlyingState()
        {
        }

        override public void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex, AnimatorControllerPlayable controller)
        {
            base.OnStateExit(animator, stateInfo, layerIndex, controller);
                        BakingCommon.Singleton<FlyingRecipeController>.Instance.OnRecipeDropped();
            
        }
    }

}
