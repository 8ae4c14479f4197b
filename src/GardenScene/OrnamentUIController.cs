/*
 * Drives one scroll-list item that shows a single ornament model and cycles through numbered
 * variants of it. Reset stores the resource path and model transform values and loads a model via
 * GenerateNextModel, which replaces the current model with the next index, wrapping to 0 when a
 * path is missing. Pointer events are split between the panel's ScrollRect and the model: a mainly
 * horizontal drag lifts the model to follow the pointer, anything else scrolls the list. On
 * release a lifted model returns to its slot, and if OrnamentController accepts the drop, the next
 * variant replaces it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using LDFW.Tweener;

namespace GardenScene
{
    public class OrnamentUIController : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
    {
        public Transform targetModelTransform;
        public string resourcePath;

        int currentModelIndex;

        Vector3 targetModelOriginalPosition;
        float targetModelOriginalDistanceToCamera;
        bool isDraggingTargetModel;

        float targetLocalScale;
        Vector3 targetLocalRotation;

        void Awake()
        {
            isDraggingTargetModel = false;
        }

        public void Reset(string resource, float localScale, Vector3 localRotation)
        {
            resourcePath = resource;
            targetLocalScale = localScale;
            targetLocalRotation = localRotation;

            currentModelIndex = 0;

            GenerateNextModel();
        }

        /// <summary>
        /// Starts with the increment, so after Reset the first model loaded is index 1, not 0.
        /// Example: with variants 0 to 3 present, index 3 advances to 4, fails to load and wraps to
        /// 0.
        /// </summary>
        public void GenerateNextModel()
        {
            currentModelIndex++;

            // Destroy model
            if (targetModelTransform != null)
            {
                // Destroy removes the old model at the end of the frame; the field is then pointed
                // at the new instance.
                Destroy(targetModelTransform.gameObject);
            }

            GameObject targetModel = Resources.Load(resourcePath + currentModelIndex) as GameObject;


            if (targetModel == null)
            {
                currentModelIndex = 0;
                targetModel = Resources.Load(resourcePath + currentModelIndex) as GameObject;
            }


            // Reached only when both the next index and index 0 fail to load; the old model has
            // already been passed to Destroy by this point.
            if (targetModel == null)
            {
                DebugLogger.LogError("Cannot load resource model! (" + resourcePath + 0 + ")");
                return;
            }

            // Instantiate model
            targetModelTransform = Instantiate(targetModel).transform;
            targetModelTransform.parent = transform;
            targetModelTransform.localScale = Vector3.one * targetLocalScale;
            targetModelTransform.localPosition = new Vector3(0, -22, -100);
            targetModelTransform.localEulerAngles = targetLocalRotation;

            targetModelTransform.GetComponent<OrnamentController>().OnOrnamentBackToOrnamentPanel();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Because this item handles drag events itself, the ScrollRect behind it receives
            // none, so the press is forwarded to start a scroll.
            BakingCommon.Singleton<OrnamentPanelController>.Instance.scrollRect.OnBeginDrag(eventData);
        }

        public void OnPointerUp(PointerEventData eventData)
        {


            if (isDraggingTargetModel)
            {
                // End ornament indication
                BakingCommon.Singleton<ReferencePositionParentController>.Instance.StopIndication();

                isDraggingTargetModel = false;
                // The model snaps back to its slot before the drop is judged; the original
                // position is also passed to the scene check.
                targetModelTransform.localPosition = targetModelOriginalPosition;

                if (targetModelTransform.GetComponent<OrnamentController>().OnOrnamentDroppedToScene(targetModelOriginalPosition, eventData))
                {
                    GenerateNextModel();
                }
            }
            else
            {
                BakingCommon.Singleton<OrnamentPanelController>.Instance.scrollRect.OnEndDrag(eventData);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            // The gesture is re-checked on every drag event while not lifted: a delta of (5, 2)
            // lifts the model, (1, 6) scrolls. The call at the end re-enters OnDrag with the flag
            // set, so the model jumps under the pointer on the same event.
            if (!isDraggingTargetModel && Mathf.Abs(eventData.delta.x) > Mathf.Abs(eventData.delta.y))
            {
                targetModelOriginalPosition = targetModelTransform.localPosition;
                targetModelOriginalDistanceToCamera = (targetModelTransform.position - BakingCommon.Singleton<GardenSceneUICameraController>.Instance.transform.position).magnitude;
                targetModelTransform.GetComponent<OrnamentController>().OnOrnamentStartDragging();
                isDraggingTargetModel = true;

                BakingCommon.Singleton<ReferencePositionParentController>.Instance.StartOrnamentIndication(targetModelTransform.GetComponent<OrnamentController>().ornamentType);

                OnDrag(eventData);
            }
            else if (isDraggingTargetModel)
            {
                // Places the model at 0.8 of its rest distance from the UI camera, e.g. 500 units
                // becomes 400, so it sits nearer the camera while dragged.
                targetModelTransform.position = BakingCommon.Singleton<GardenSceneUICameraController>.Instance.uiCamera.ScreenToWorldPoint(
                                                                        new Vector3(eventData.position.x, eventData.position.y, targetModelOriginalDistanceToCamera * 0.8f));


            }
            else
            {
                BakingCommon.Singleton<OrnamentPanelController>.Instance.scrollRect.OnDrag(eventData);
            }
        }

        public void HideOrnamentUI()
        {
            targetModelTransform.gameObject.SetActive(false);
            // Collapsing the layout height removes the slot from the list; DisplayOrnameUI
            // restores it to 150.
            gameObject.GetComponent<LayoutElement>().preferredHeight = 0;
        }

        public void DisplayOrnameUI()
        {
            targetModelTransform.gameObject.SetActive(true);
            gameObject.GetComponent<LayoutElement>().preferredHeight = 150;
        }
    }
}
