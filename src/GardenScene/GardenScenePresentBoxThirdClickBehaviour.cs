/*
 * An Animator state behaviour whose exit hook only calls the base StateMachineBehaviour and adds
 * nothing of its own.
 */
using DG.Tweening;
using BakingCommon;
using UnityEngine;
using GardenScene;

namespace GardenScene
{
    /// <summary>
    /// Garden场景 礼物盒第三次点击行为类
    /// </summary>
    public class GardenScenePresentBoxThirdClickBehaviour : StateMachineBehaviour
    {
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator, stateInfo, layerIndex);
        }
    }
}
