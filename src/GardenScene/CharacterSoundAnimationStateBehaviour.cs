using UnityEngine;

namespace GardenScene
{
    /// <summary>
    /// Sits on a state of a guest's animator and plays that guest's sound for the state each time
    /// the animator enters it.
    /// </summary>
    public class CharacterSoundAnimationStateBehaviour : StateMachineBehaviour
    {
        public CharacterController characterController;
        public CharacterAnimationState animationState;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            characterController.PlayAnimationStateSoundEffect(animationState);
        }
    }
}
