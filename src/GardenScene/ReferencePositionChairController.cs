/*
 * Seats a character at this reference position in one of three ways: placed directly, walking
 * along a floor path, or floating along a sky path. Each way parents the character under this
 * transform with a reset local transform, then starts its movement. It then advances the chair
 * index on the shared CharacterChairSetController and adds to the DataCollection counters.
 * SetCurrentCharacter is the only entry point that destroys the previous character's GameObject;
 * the seating methods just overwrite the reference.
 */
using UnityEngine;

namespace GardenScene
{
    public class ReferencePositionChairController : ReferencePositionController
    {
        public CharacterController currentCharacter;

        /// <summary>
        /// Destroys the GameObject but leaves the field pointing at it, so callers replacing the
        /// character should assign a new one right after.
        /// </summary>
        public void ClearCurrentCharacter()
        {
            if (currentCharacter != null)
            {
                Destroy(currentCharacter.gameObject);
            }
        }

        /// <summary>
        /// Unlike the walking and floating paths, this neither registers the character for walking
        /// nor generates a path; it snaps straight to the chair.
        /// </summary>
        public void PutCharacterIntoChair(CharacterController charController)
        {
            SetCurrentCharacterStats(charController);
            charController.SetToChair();
            BakingCommon.Singleton<CharacterChairSetController>.Instance.IncrementChairIndex();
            DataCollection.CharacterInviteCount++;
        }

        public void PutCharacterIntoSceneAndStartWalkingToChair(CharacterController charController, RaycastHit raycastHit, bool useStartingPosition)
        {
            // Registered before the path is generated, so the parent controller already tracks
            // this character when walking begins.
            BakingCommon.Singleton<ReferencePositionParentController>.Instance.AddCharControllerToWalkingList(charController);
            SetCurrentCharacterStats(charController);
            charController.StartWalking(BakingCommon.Singleton<GardenSceneFloorPathController>.Instance.GeneratePath(raycastHit.point, useStartingPosition));
            BakingCommon.Singleton<CharacterChairSetController>.Instance.IncrementChairIndex();
            DataCollection.CharacterInviteCount++;
        }

        public void PutCharacterIntoSceneAndStartFloatingToChair(CharacterController charController, Vector3 worldPosition)
        {
            SetCurrentCharacterStats(charController);
            // Overrides the zero local position just set by SetCurrentCharacterStats, so the float
            // starts from the given world point while the character stays parented here.
            charController.transform.position = worldPosition;
            // Reads currentChairIndex before IncrementChairIndex below, so the sky path targets
            // the chair this character takes; swapping the two calls would aim at the next chair.
            charController.StartFloating(BakingCommon.Singleton<GardenSceneSkyPathController>.Instance.GeneratePath(worldPosition, BakingCommon.Singleton<CharacterChairSetController>.Instance.currentChairIndex));
            BakingCommon.Singleton<CharacterChairSetController>.Instance.IncrementChairIndex();
            DataCollection.CharacterFloatingCount++;
            DataCollection.CharacterInviteCount++;
        }

        public void SetCurrentCharacter(CharacterController charController)
        {
            ClearCurrentCharacter();
            currentCharacter = charController;
        }

        /// <summary>
        /// Parenting first makes the identity scale, rotation and position below relative to this
        /// reference position, placing the character exactly on it.
        /// </summary>
        private void SetCurrentCharacterStats(CharacterController charController)
        {
            currentCharacter = charController;
            currentCharacter.transform.parent = base.transform;
            currentCharacter.transform.localScale = Vector3.one;
            currentCharacter.transform.localEulerAngles = Vector3.zero;
            currentCharacter.transform.localPosition = Vector3.zero;
        }
    }
}
