/*
 * Central registry for the scene's reference spots (cups, pots, chairs, tables, plates) and for
 * the colliders that turn screen touches into world hits. StartOrnamentIndication picks one list
 * by ornament type, stores it as currentTransformList and lights its spots. StopIndication and the
 * parameterless CheckForPointerRaycast act on that stored list, so they depend on an earlier
 * StartOrnamentIndication. Each raycast goes from the game manager's main camera through the
 * screen point and tests one given collider rather than the whole physics scene. The class also
 * keeps an ordered list of walking characters for spacing, plus coroutines that set up, auto-fill
 * and clear away the tea set.
 */
using System.Collections;
using System.Collections.Generic;
using BakingCommon;
using UnityEngine;

namespace GardenScene
{
    public class ReferencePositionParentController : Singleton<ReferencePositionParentController>
    {
        public List<ReferencePositionController> teaCupTransformList;
        public List<ReferencePositionController> teaPotTransformList;
        public List<ReferencePositionController> chairTransformList;
        public List<ReferencePositionController> tableTransformList;
        public List<ReferencePositionController> plateTransformList;
        public List<GardenSceneTeaCupController> teaCupControllerList;
        public List<GardenSceneTeaPotController> teaPotControllerList;
        public List<CharacterController> walkingCharacterList;
        public MeshCollider floorPositionBoxCollider;
        public BoxCollider groundPositionBoxCollider;
        public BoxCollider airPositionBoxCollider;
        public BoxCollider ornamentBoxCollider;
        public Transform airPosition;
        public GardenSceneTeaPotController teaPotController;
        public GardenSceneTeaCupController teaCupController0;
        public GardenSceneTeaCupController teaCupController1;
        public List<ReferencePositionController> currentTransformList;

        public ParticleSystem foodDisappear;

        public void StartOrnamentIndication(OrnamentType type)
        {
            // Every new indication starts the walking list afresh, and the two walking-list
            // methods below work on this list. An OrnamentType with no case leaves
            // currentTransformList unchanged.
            walkingCharacterList = new List<CharacterController>();
            switch (type)
            {
                case OrnamentType.TeaCup:
                    PlayIndicationSprite(teaCupTransformList);
                    break;
                case OrnamentType.TeaPot:
                    PlayIndicationSprite(teaPotTransformList);
                    break;
                case OrnamentType.Plate:
                    PlayIndicationSprite(plateTransformList);
                    break;
                case OrnamentType.TableCloth:
                    PlayIndicationSprite(tableTransformList);
                    break;
                case OrnamentType.Chair:
                    PlayIndicationSprite(chairTransformList);
                    break;
            }
        }

        public void AddCharControllerToWalkingList(CharacterController currentChar)
        {
            // Before adding, this removes entries that are destroyed or no longer transiting. The
            // pos-- keeps the index on the element that slid into the removed slot. Example: for
            // [A (done), B (walking)], A is removed at 0, pos drops back so the next pass is at 0
            // again, and B is checked.
            for (int pos = 0; pos < walkingCharacterList.Count; pos++)
            {
                if (walkingCharacterList[pos]==null || !walkingCharacterList[pos].isTransiting)
                {
                    walkingCharacterList.RemoveAt(pos);
                    pos--;
                }
            }
            // The new character goes at the end, so list order is arrival order: earlier entries
            // are the characters walking ahead.
            walkingCharacterList.Add(currentChar);
        }

        public bool IsTooCloseToCharactersInFront(CharacterController currentChar)
        {
            // If currentChar is missing or not transiting, startPos stays 0. The loop below then
            // checks nobody and the method returns false.
            int startPos = 0;
            for (int i = 0; i < walkingCharacterList.Count; i++)
            {
                if (walkingCharacterList[i] != null && walkingCharacterList[i].isTransiting && walkingCharacterList[i] == currentChar)
                {
                    startPos = i;
                    break;
                }
            }
            for (int i = 0; i < startPos; i++)
            {
                if (walkingCharacterList[i] != null && walkingCharacterList[i].isTransiting)
                {
                    var dir = walkingCharacterList[i].transform.position - currentChar.transform.position;
                    // This compares the full 3D distance, height included, and anything under 1
                    // unit counts as too close. Example: a transiting character ahead at 0.6 units
                    // gives true.
                    if (dir.magnitude <1.0f)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public void StopIndication()
        {
            foreach (var reference in currentTransformList)
            {
                if (reference != null && reference.GetComponent<ReferencePositionController>() != null)
                {
                    reference.StopIndication();
                }
            }
        }

        void PlayIndicationSprite(List<ReferencePositionController> transList)
        {
            // The list is remembered so that StopIndication and the parameterless raycast act on
            // the same spots that were lit.
            currentTransformList = transList;
            foreach (var reference in currentTransformList)
            {
                if (reference != null)
                {
                    reference.StartIndication();
                }
            }
        }

        public bool CheckForPointerRaycastOrnamentCollider(Vector2 screenPosition, out RaycastHit raycastHit)
        {
            return RaycastCheck(screenPosition, ornamentBoxCollider, out raycastHit);
        }

        public bool CheckForPointerRaycast(Vector2 screenPosition, out RaycastHit raycastHit)
        {
            return CheckForPointerRaycast(screenPosition, currentTransformList, out raycastHit);
        }

        public bool CheckForPointerRaycastChair(Vector2 screenPosition, out RaycastHit raycastHit)
        {
            return CheckForPointerRaycast(screenPosition, chairTransformList, out raycastHit);
        }

        public bool CheckForPointerRaycastTable(Vector2 screenPosition, out RaycastHit raycastHit)
        {
            // Table spots are tried first, and tea-pot spots also count as table hits. If the
            // table check fails, raycastHit is overwritten by the pot check.
            if (CheckForPointerRaycast(screenPosition, tableTransformList, out raycastHit))
                return true;
            if (CheckForPointerRaycast(screenPosition, teaPotTransformList, out raycastHit))
                return true;
            return false;
        }

        public bool CheckForPointerRaycastFloor(Vector2 screenPosition, out RaycastHit raycastHit)
        {
            return RaycastCheck(screenPosition, floorPositionBoxCollider, out raycastHit);
        }

        public bool CheckForPointerRaycastGround(Vector2 screenPosition, out RaycastHit raycastHit)
        {
            return RaycastCheck(screenPosition, groundPositionBoxCollider, out raycastHit);
        }

        public bool CheckForPointerRaycastAir(Vector2 screenPosition, out RaycastHit raycastHit)
        {
            return RaycastCheck(screenPosition, airPositionBoxCollider, out raycastHit);
        }

        bool CheckForPointerRaycast(Vector2 screenPosition, List<ReferencePositionController> positionList, out RaycastHit raycastHit)
        {
            foreach (var position in positionList)
            {
                // The first collider in list order that the ray hits wins, and later entries are
                // not tried. Each entry needs a Collider, because RaycastCheck calls Raycast on it
                // directly.
                if (RaycastCheck(screenPosition, position.GetComponent<Collider>(), out raycastHit))
                    return true;
            }
            // An out parameter must be assigned on every path, so a default hit is returned
            // together with false.
            raycastHit = new RaycastHit();
            return false;
        }

        bool RaycastCheck(Vector2 screenPosition, Collider targetCollider, out RaycastHit raycastHit)
        {
            // ScreenPointToRay ignores the z value, so the ray simply starts at the camera through
            // the screen point. The cast length is the far clip distance, so nothing beyond the
            // far plane can be hit.
            var ray = Singleton<GardenSceneGameManager>.Instance.mainCameraController.camera.ScreenPointToRay(new Vector3(screenPosition.x, screenPosition.y, Singleton<GardenSceneGameManager>.Instance.mainCameraController.camera.farClipPlane));

            if (targetCollider.Raycast(ray, out raycastHit, Singleton<GardenSceneGameManager>.Instance.mainCameraController.camera.farClipPlane))
            {
                return true;
            }
            return false;
        }

        public void SwitchAllSceneColliders(bool state)
        {
            // Only the three positioning colliders are switched; ornamentBoxCollider keeps its
            // current state.
            floorPositionBoxCollider.enabled = state;
            groundPositionBoxCollider.enabled = state;
            airPositionBoxCollider.enabled = state;
        }

        public void PrepareTeaCupAndTeaPot(Collider[] characterColliderList)
        {
            StartCoroutine(PrepareTeaCupAndTeaPotCoroutine(characterColliderList));
        }

        /// <summary>
        /// Each cup and the pot take the ornament model now at their place as their container; the
        /// cups start empty and serve the given guests, the pot fills itself.
        /// </summary>
        IEnumerator PrepareTeaCupAndTeaPotCoroutine(Collider[] characterColliderList)
        {
            // 置摆茶杯
            foreach (var teaCup in teaCupControllerList)
            {
                // Every cup and the pot receive the same characterColliderList.
                teaCup.Reset(teaCup.tea, teaCup.GetComponent<ReferencePositionController>().ornamentModel, characterColliderList, false);
            }
            teaPotController.Reset(teaPotController.tea, teaPotController.GetComponent<ReferencePositionController>().ornamentModel, characterColliderList);
            // The spot indicators are turned off one frame after the resets.
            yield return 0;

            StopIndication();
        }


        public void AutoPourTea()
        {
            StartCoroutine(AutoPourTeaCoroutine());
        }

        /// <summary>
        /// The pot pours each cup once, one after the other; presses on the pot are ignored until
        /// it is back at its place after the last cup.
        /// </summary>
        public IEnumerator AutoPourTeaCoroutine()
        {
            teaPotController.isAutoPouring = true;
            foreach (var teaCup in teaCupControllerList)
            {
                // Cups are poured in teaCupControllerList order, and each pour must finish before
                // the next one starts.
                teaPotController.OnDroppedToTeaCup(teaCup);
                // The pot's collider is off until it is back from pouring.
                yield return new WaitUntil(() => teaPotController.GetComponent<Collider>().enabled);
            }
            teaPotController.isAutoPouring = false;
        }

        public void TurnOnCheeringMode()
        {
            // Cheering mode clears the table: pots, cups and plate spots are hidden. Each chair's
            // model is also hidden after its character has been moved onto the model's position,
            // so every chair needs a currentCharacter at this point.
            foreach (var teapot in teaPotControllerList)
            {
                teapot.gameObject.SetActive(false);
            }
            foreach (var teacup in teaCupControllerList)
            {
                teacup.gameObject.SetActive(false);
            }
            foreach (var chair in chairTransformList)
            {
                    chair.GetComponent<ReferencePositionChairController>().currentCharacter.transform.position = chair.GetComponent<ReferencePositionChairController>().ornamentModel.position;
                chair.GetComponent<ReferencePositionChairController>().ornamentModel.gameObject.SetActive(false);
            }
            foreach (var plate in plateTransformList)
            {
                plate.gameObject.SetActive(false);
            }
        }
    }
}
