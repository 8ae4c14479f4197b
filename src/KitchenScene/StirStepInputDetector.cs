/*
 * Turns pointer drags over this object's collider into stirring progress and moves a scoop to
 * follow the pointer. OnPointerDown lowers the scoop and starts the drag, OnDrag keeps it counting
 * and plays a drag sound, and OnPointerUp lifts the scoop again. Update adds frame time to the
 * stir counter only while drag events keep arriving, and Progress compares that counter with the
 * target set by Init. SetModelController and SetRadiu supply the scoop's rest height and the clamp
 * radius; until they are called, both stay 0.
 */
using LDFW.Tweener;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using BakingCommon;

namespace KitchenScene
{
    public class StirStepInputDetector : BaseInputDetector
    {


        public bool isDragging = false;
        /// <summary>
        /// Seconds of grace after the last OnDrag; while it is positive, Update keeps counting stir
        /// time.
        /// </summary>
        private float draggingCountDown = 0.2f;

        private float targetStirTime;
        private float currentStirTime;

        private BoilStepModelController modelController;
        private Transform targetResult;

        /// <summary>
        /// Fraction of the target reached, for example 2.5 of 5 seconds gives 0.5. It is not
        /// clamped, so it can pass 1, and it is NaN or infinite until Init sets a nonzero target.
        /// </summary>
        public float Progress
        {
            get { return currentStirTime / targetStirTime; }
        }

        public Transform scoop;
        private AudioSource draggingAudioSource;

        private void Update()
        {
            if (isDragging)
            {
                // Stir time grows only within 0.2 s of a drag event, so holding the pointer still
                // stops progress even though isDragging stays true.
                if (draggingCountDown> 0)
                    currentStirTime += Time.deltaTime;
                draggingCountDown -= Time.deltaTime;
            }

            // If the pointer has not moved since the last frame, this hides the first child and
            // stops the drag sound. OnDrag turns them back on when the pointer moves.
            if (behindMousePosition == Input.mousePosition)
            {
                if (this.transform.GetChild(0) != null && this.transform.GetChild(0).gameObject.activeSelf)
                {
                    this.transform.GetChild(0).gameObject.SetActive(false);
                }
                if (draggingAudioSource != null)
                {
                    if (draggingAudioSource.isPlaying)
                    {
                        draggingAudioSource.Stop();
                    }
                }
            }
            // Stored after the comparison, so the next frame compares against this frame's
            // position.
            behindMousePosition = Input.mousePosition;
        }

        /// <summary>
        /// Resets progress. stirTime is counted in seconds of active dragging, as accumulated in
        /// Update.
        /// </summary>
        public void Init(float stirTime)
        {
            targetStirTime = stirTime;
            currentStirTime = 0f;
        }

        public void SetRadiu(float distance)
        {
            Radius = distance;
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            if (isDragging == false)
            {
                // Snaps the scoop under the pointer before the drag starts.
                ScoopDragPosition();
                isDragging = true;
                if (scoop != null)
                {
                    var position = scoop.localPosition;
                    // Lowers the scoop 0.04 below its rest height over 0.1 s.
                    var position1 = new Vector3(position.x, ScoopPositionY - 0.04f, position.z);
                    scoop.gameObject.AddComponent<LDFWTweenPosition>().InitAutoDestroyComponent(
                        scoop.localPosition, position1, 0.1f, 0, true, true);
                }
               
            }
            
           

        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            if (isDragging == true)
            {
                isDragging = false;
                // Once Progress reaches 1, the scoop is left lowered instead of being lifted back
                // to its rest height.
                if (scoop != null && Progress < 1)
                {
                    var position = scoop.localPosition;
                    var position1 = new Vector3(position.x, ScoopPositionY, position.z);
                    scoop.gameObject.AddComponent<LDFWTweenPosition>().InitAutoDestroyComponent(
                        scoop.localPosition, position1, 0.1f, 0, true, true);
                }
            }
            
        }

        Vector3 behindMousePosition = Vector3.zero;

        public override void OnDrag(PointerEventData eventData)
        {
            
            if (isDragging == true)
            {
                
                // Refreshes the grace period that Update checks before adding stir time.
                draggingCountDown = 0.2f;
                if (eventData.delta.x != 0 || eventData.delta.y != 0)
                {
                    if (draggingAudioSource != null)
                    {
                        if (!draggingAudioSource.isPlaying)
                        {
                            draggingAudioSource.Play();
                        }
                    }
                    else
                    {
                        // The AudioSource is created on the first movement and reused by later
                        // drags.
                        draggingAudioSource = this.gameObject.AddComponent<AudioSource>();
                        draggingAudioSource.clip = SoundManager.Instance.LoadSound("03009");
                        draggingAudioSource.Play();
                    }
                    if (this.transform.GetChild(0) != null && this.transform.GetChild(0).gameObject.activeSelf==false)
                    {
                        this.transform.GetChild(0).gameObject.SetActive(true);
                    }
                }

                ScoopDragPosition();
            }
            
        }

        public void SetModelController(BoilStepModelController controller)
        {
            modelController = controller;
            // The rest height is the local y of the first child under ScoopParent; both pointer
            // tweens move the scoop relative to it.
            ScoopPositionY = modelController.ScoopParent.GetChild(0).localPosition.y;
        }

        public void SetTargetResult(Transform result)
        {
            // Sets the transform that ScoopDragPosition and the pointer tweens move.
            scoop = result;
        }


       

        private float Radius;
        private float ScoopPositionY;

        public void ScoopDragPosition()
        {

            var mousePosition = Input.mousePosition;
            Ray ray = BaseCameraController.currentCameraController.camera.ScreenPointToRay(mousePosition);

            RaycastHit hit;
            // Raycasts against this object's collider only, up to the camera's far clip plane. A
            // miss leaves the scoop where it is.
            if (gameObject.GetComponent<Collider>().Raycast(ray, out hit, BaseCameraController.currentCameraController.camera.farClipPlane))
            {
                Vector2 point = new Vector2(hit.point.x, hit.point.z);

                Debug.DrawLine(ray.origin, hit.point);

                float x = hit.point.x - transform.position.x;
                float z = hit.point.z - transform.position.z;
                var scale = Mathf.Sqrt(x * x + z * z);
                // Clamps the horizontal offset from this transform to Radius by scaling it. For
                // example, with Radius 0.05 and offset (0.06, 0.08), the length is 0.1, so the
                // offset is halved to (0.03, 0.04).
                if (scale > Radius)
                {
                    point = new Vector2(transform.position.x + x * (Radius / scale),
                        transform.position.z + z * (Radius / scale));
                }
                // Keeps the scoop's current height, so only x and z follow the pointer.
                Vector3 p = new Vector3(point.x, scoop.position.y, point.y);
                scoop.position = p;
            }
        }
    }
}
