using System.Collections;
using System.Collections.Generic;
using BakingCommon;
using UnityEngine;

namespace GardenScene
{
    /// <summary>
    /// Scene-wide registry of drop spots, ornament controllers and scene colliders, plus the
    /// walking-order check for characters. Reached through the singleton Instance.
    /// </summary>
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
            // Each indication round starts with an empty walking list, so ordering from an earlier
            // round doesn't carry over.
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
            // Entries that are null or no longer transiting are pruned before the add, so the list
            // holds only walkers in arrival order. The pos-- keeps the index on the element that
            // shifted into the removed slot.
            for (int pos = 0; pos < walkingCharacterList.Count; pos++)
            {
                if (walkingCharacterList[pos]==null || !walkingCharacterList[pos].isTransiting)
                {
                    walkingCharacterList.RemoveAt(pos);
                    pos--;
                }
            }
            walkingCharacterList.Add(currentChar);
        }

        /// <summary>
        /// Only characters added before currentChar count as "in front". If currentChar isn't
        /// found, startPos stays 0 and this always returns false.
        /// </summary>
        public bool IsTooCloseToCharactersInFront(CharacterController currentChar)
        {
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
                    // One world unit is the minimum gap. A walker 0.8 units ahead returns true.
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
                // A null check on the list element alone covers destroyed entries, so the
                // GetComponent call here adds nothing beyond that.
                if (reference != null && reference.GetComponent<ReferencePositionController>() != null)
                {
                    reference.StopIndication();
                }
            }
        }

        /// <summary>
        /// Remembers which list is lit so StopIndication and the no-list CheckForPointerRaycast act
        /// on the same spots.
        /// </summary>
        void PlayIndicationSprite(List<ReferencePositionController> transList)
        {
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

        /// <summary>
        /// Table cloth spots are tried first, then teapot spots. raycastHit comes from whichever
        /// matched, or is default when neither did.
        /// </summary>
        public bool CheckForPointerRaycastTable(Vector2 screenPosition, out RaycastHit raycastHit)
        {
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

        /// <summary>
        /// Every entry must carry a Collider. A null entry or a missing collider throws here,
        /// unlike the null-tolerant indication loops.
        /// </summary>
        bool CheckForPointerRaycast(Vector2 screenPosition, List<ReferencePositionController> positionList, out RaycastHit raycastHit)
        {
            foreach (var position in positionList)
            {
                if (RaycastCheck(screenPosition, position.GetComponent<Collider>(), out raycastHit))
                    return true;
            }
            raycastHit = new RaycastHit();
            return false;
        }

        /// <summary>
        /// Collider.Raycast tests only this one collider, so other scene geometry can't block the
        /// hit. The ray length is capped at the camera's far clip distance.
        /// </summary>
        bool RaycastCheck(Vector2 screenPosition, Collider targetCollider, out RaycastHit raycastHit)
        {
            var ray = Singleton<GardenSceneGameManager>.Instance.mainCameraController.camera.ScreenPointToRay(new Vector3(screenPosition.x, screenPosition.y, Singleton<GardenSceneGameManager>.Instance.mainCameraController.camera.farClipPlane));

            if (targetCollider.Raycast(ray, out raycastHit, Singleton<GardenSceneGameManager>.Instance.mainCameraController.camera.farClipPlane))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The ornament collider isn't toggled here, only floor, ground and air.
        /// </summary>
        public void SwitchAllSceneColliders(bool state)
        {
            floorPositionBoxCollider.enabled = state;
            groundPositionBoxCollider.enabled = state;
            airPositionBoxCollider.enabled = state;
        }

        public void PrepareTeaCupAndTeaPot(Collider[] characterColliderList)
        {
            StartCoroutine(PrepareTeaCupAndTeaPotCoroutine(characterColliderList));
        }

        /// <summary>
        /// The collider array needs at least five entries; indices 1 and 4 are read.
        /// </summary>
        IEnumerator PrepareTeaCupAndTeaPotCoroutine(Collider[] characterColliderList)
        {
            // 置摆茶杯
            teaCupController0.transform.position = characterColliderList[1].transform.position;
            teaCupController1.transform.position = characterColliderList[4].transform.position;

            // Both cups are hidden after being moved. The one-frame yield lets that take effect
            // before the fill check.
            teaCupController0.gameObject.SetActive(false);
            teaCupController1.gameObject.SetActive(false);
            yield return 0;
            for (int i = 0; i < teaCupTransformList.Count; i++)
            {
                // Exact Vector3 equality, so a filled cup needs the pot placed exactly on a cup
                // spot. Index 2+i assumes teaCupControllerList lists its two spare cups first,
                // ahead of one cup per spot.
                if (teaPotController.transform.position == teaCupTransformList[i].transform.position)
                {
                    teaCupControllerList[2 + i].isFilled = true;
                    teaCupControllerList[2 + i].PlayTeaTween();
                }
            }

            StopIndication();
        }


        public void AutoPourTea()
        {
            StartCoroutine(AutoPourTeaCoroutine());
        }

        /// <summary>
        /// Pours at most one cup per teapot spot holding an ornament, then always moves on to the
        /// feeding step, even if nothing was poured.
        /// </summary>
        public IEnumerator AutoPourTeaCoroutine()
        {
            foreach (var reference in teaPotTransformList)
            {
                reference.GetComponent<ReferencePositionOrnamentTeaPotController>().SwitchIndication(true);
            }
            yield return 0;
            foreach (var teaPotReference in teaPotTransformList)
            {
                var teaPotPosition = teaPotReference.GetComponent<ReferencePositionOrnamentTeaPotController>();
                if (teaPotPosition.currentOrnament == null)
                    continue;
                teaPotController.transform.position = teaPotPosition.teaPot.position;
                teaPotController.GetComponent<GardenSceneDraggableController>().InitPosition(teaPotController.transform.position, teaPotController.transform.rotation);
                teaPotController.gameObject.SetActive(true);
                teaPotController.isJammed = false;
                yield return 0;
                foreach (var reference in teaCupTransformList)
                {
                    var position = reference.GetComponent<ReferencePositionOrnamentTeaCupController>();
                    if (position.currentOrnament != null)
                    {
                        var teaCup = teaCupControllerList[0];
                        // Picks the last inactive cup in the list. If every cup is active it
                        // reuses the first one.
                        foreach (var referenceCup in teaCupControllerList)
                        {
                            if (!referenceCup.gameObject.activeSelf)
                                teaCup = referenceCup;
                        }
                        teaCup.transform.position = reference.transform.position;
                        teaCup.GetComponent<GardenSceneDraggableController>().InitPosition(teaCup.transform.position);
                        teaCup.gameObject.SetActive(true);
                        teaCup.isFilled = true;
                        teaCup.PlayTeaTween();

                        yield return 0;
                        teaPotController.transform.position = teaPotPosition.teaPot.position;
                        teaPotController.GetComponent<GardenSceneDraggableController>().InitPosition(teaPotController.transform.position, teaPotController.transform.rotation);
                        
                        if (!teaPotController.gameObject.activeSelf)
                            teaPotController.gameObject.SetActive(true);
                        // Moves at 2 units per second. A 1-unit trip takes about 0.5 s. The loop
                        // ends because MoveTowards lands exactly on the target.
                        while (teaPotController.transform.position != reference.transform.position)
                        {
                            teaPotController.transform.position = Vector3.MoveTowards(teaPotController.transform.position, reference.transform.position, 2.0f * Time.deltaTime);
                            yield return 0;
                        }
                        yield return 0;
                        // character0 is the fallback when no character is currently in the ask-tea
                        // action.
                        var teaCharacter = BakingCommon.Singleton<GardenSceneWorldManager>.Instance.character0;
                        foreach (var referenceTeaCharacter in Singleton<GardenSceneWorldManager>.Instance.characterList)
                        {
                            if (referenceTeaCharacter.mccc.checkForStateMachine() != null && referenceTeaCharacter.mccc.checkForStateMachine().getCurrentActionName() == CharacterMachineController.ACT_ASK_TEA)
                            {
                                teaCharacter = referenceTeaCharacter;
                                break;
                            }
                        }
                        // Holds the pour while the tea character is within 3 units of the cup
                        // spot. This wait is skipped once teaCupController0 is active.
                        while (!teaCupController0.gameObject.activeSelf && teaCharacter != null && Vector3.Distance(teaCharacter.transform.position, reference.transform.position) < 3.0f)
                        {
                            yield return 0;
                        }
                        yield return new WaitForSeconds(0.5f);
                        // Tipping happens only if the pot still sits on the cup spot after the
                        // waits.
                        if (teaPotController.transform.position == reference.transform.position)
                        {
                            teaPotController.isTipped = true;
                        }
                        while (teaPotController.transform.position != teaPotPosition.teaPot.position)
                        {
                            teaPotController.transform.position = Vector3.MoveTowards(teaPotController.transform.position, teaPotPosition.teaPot.position, 2.0f * Time.deltaTime);
                            yield return 0;
                        }
                        yield return 0;
                        // Only the first cup spot with an ornament is served per teapot spot.
                        break;
                    }
                }
                foreach (var reference in teaPotTransformList)
                {
                    reference.GetComponent<ReferencePositionOrnamentTeaPotController>().SwitchIndication(false);
                }
                yield return 0;
            }
            BakingCommon.Singleton<GardenSceneGameManager>.Instance.FeedingStep();
        }

        /// <summary>
        /// Hides pots, cups and plates and seats each chair's character at the chair model's spot.
        /// Every chair needs a currentCharacter, or this throws.
        /// </summary>
        public void TurnOnCheeringMode()
        {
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
