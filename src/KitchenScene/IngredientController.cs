using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.EventSystems;
using LDFW.Tweener;

namespace KitchenScene{
    public abstract class IngredientController : MonoBehaviour , IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        #region Dropping part
        public bool isAddingIngredientFinished = false;

        // the location for ingredien to drop onto
        public Vector3 droppingLocation;

        // when finger is released, the target at this location at screen, and it will check whether location  is inside this collider, if yes, dropping the ingredient here
        public Collider targetCollider;

        // the parent container which holds the ingredient
        public Transform targetIngredientParent;

        // draggable left and right distance. 0.8 means 80% distance
        public float draggingDistancePercentage = 0.8f;

        // show in seconds, how long it takes from picled up to the target container 
        public float ingredientDropDuration = 2f;
        #endregion

        #region Dragging part
        // used by pointer down to indiacte it's being dragged. If allow multi dragging, this can be an array wiht corresponding pointer ID
        public bool isDragging;

        public bool isDroppedToCollider;

        public Vector3 initialPosition;

        public Vector3 initialRotation;

        // the rotation the ingredient while being dragged, the dragging return back to its initial rotation after being dropped
        public Vector3 draggingRotation;

        // distance to main camera, as range to move while dragging
        // cache used calculation
        public float distanceToMainCamera;

        public bool useDraggingRotation = true;

        public LDFWTweenPosition positionTweener;
        public LDFWTweenRotation rotationTweener;
        #endregion

        #region Audio part

        protected string dropSound;
        #endregion

        private bool isTargetColliderEnabled;

        /// <summary>
        /// Keeps a position tweener that is already on the object but always adds a new rotation
        /// tweener.
        /// </summary>
        protected void Awake () {
            positionTweener = gameObject.GetComponent<LDFWTweenPosition>();

            if(positionTweener == null) {
                positionTweener = gameObject.AddComponent<LDFWTweenPosition>();
            }
            rotationTweener = gameObject.AddComponent<LDFWTweenRotation>();
        }

        /// <summary>
        /// Must be called before a drag, because presses are ignored while targetCollider is null.
        /// </summary>
        public virtual void Reset(Collider target, Vector3 dropPoint, Vector3 draggingRotation, Transform ingredientParent){
            droppingLocation = dropPoint;
            targetCollider = target;
            this.draggingRotation = draggingRotation;
            targetIngredientParent = ingredientParent;
            isAddingIngredientFinished = false;
            isDroppedToCollider = false;
        }

        public void MoveIngredientIntoView(Vector3 offset, float time = 0.5f) {
            SoundManager.Instance.PlaySound("03006", 0f, true);
            positionTweener.Init(transform.localPosition, transform.localPosition + offset, time);
        }

        public void MoveIngredientOutOfView(Vector3 offset, float time = 0.5f) {
            // play sound
            SoundManager.Instance.PlaySound("03006", 0f, true);
            positionTweener.Init(transform.localPosition, transform.localPosition + offset, time);
        }


        public virtual void OnPointerDown(PointerEventData eventData){
            if (!isDragging && targetCollider != null) {
                // Enable collider upon dragging
                if(targetCollider != null) {
                    // The collider's previous enabled state is saved so that release can restore
                    // it after the raycast.
                    isTargetColliderEnabled = targetCollider.enabled;
                    targetCollider.enabled = true;
                }
                isDragging = true;
                initialPosition = transform.position;
                initialRotation = transform.localEulerAngles;
                // The depth is measured once at press time so the item keeps a fixed distance from
                // the camera while it is dragged.
                distanceToMainCamera = (BaseCameraController.currentCameraController.camera.transform.position - initialPosition).magnitude;

                if(useDraggingRotation) {
                    rotationTweener.Init(transform.localEulerAngles, draggingRotation, 0.3f, 0f, true);
                }
                // Calling OnDrag here moves the item under the finger right away instead of
                // waiting for the first drag event.
                OnDrag(eventData);
            }
        }

        public virtual void OnDrag(PointerEventData eventData){
            if(isDragging) {
                // A percentage below 1 puts the item closer to the camera than where it was picked
                // up; 0.8 keeps it at 80% of that distance.
                transform.position = BaseCameraController.currentCameraController.camera.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, distanceToMainCamera * draggingDistancePercentage));
            }
        }

        public virtual void OnPointerUp (PointerEventData eventData)
        {
            if (isDragging) {
                isDragging = false;
                Ray ray = BaseCameraController.currentCameraController.camera.ScreenPointToRay(eventData.position);
                RaycastHit hit;
                // Only a release over the target collider counts as a drop; any other release
                // snaps the item back to where it was picked up.
                if (targetCollider.Raycast(ray, out hit, BaseCameraController.currentCameraController.camera.farClipPlane)) {
                    isDroppedToCollider = true;
                    StartCoroutine(OnDroppedToTargetCollider());
                } else {
                    transform.position = initialPosition;
                    if(useDraggingRotation) {
                        rotationTweener.Init(rotationTweener.GetCurrentValue(), rotationTweener.fromValue, 0.3f, 0f, true);
                    }
                }

                if(targetCollider != null) {
                    targetCollider.enabled = isTargetColliderEnabled;
                }
            }
        }


        /// <summary>
        /// Tweens the item to the drop point in ingredientDropDuration and waits 0.1 s longer, so
        /// overrides that run after base finish after the move.
        /// </summary>
        protected virtual IEnumerator OnDroppedToTargetCollider(){
            
            gameObject.AddComponent<LDFWTweenWorldPosition>().InitAutoDestroyComponent(transform.position, droppingLocation, ingredientDropDuration);
            // play sound
            PlayDropSound();
            yield return new WaitForSeconds(ingredientDropDuration + 0.1f);
        }

        protected void PlayDropSound() {
            if(!string.IsNullOrEmpty(dropSound)) {
                SoundManager.Instance.PlaySound (dropSound, 0f, true);
            }
        }
    }
}
