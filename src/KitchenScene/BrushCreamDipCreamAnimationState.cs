/*
 * When the dip state exits, starts the knife preparation on the shared bowl. This needs the
 * current BrushBowlController instance to be the cream variant.
 */
using UnityEngine;

namespace KitchenScene
{
	public class BrushCreamDipCreamAnimationState : StateMachineBehaviour
    {		
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateEnter (animator, stateInfo, layerIndex);
		}
		
		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateExit (animator, stateInfo, layerIndex);

            (BrushBowlController.Instance as BrushCreamBowlController).PrepareKnifeController();
		}
	}
}
