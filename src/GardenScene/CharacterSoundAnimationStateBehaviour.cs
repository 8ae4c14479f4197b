using UnityEngine;

namespace GardenScene
{
    /// <summary>
    /// Sits on a state of a guest's animator; the guest hands itself to it when it wakes.
    /// </summary>
    public class CharacterSoundAnimationStateBehaviour : StateMachineBehaviour
    {
        public CharacterController characterController;
    }
}
