/*
 * Lets the player drag a brush over the scene; while it is held, a per-frame pointer raycast finds
 * the target object by its name, fades and scales it once, and reports each hit through a
 * callback. The same frame loop plays a brushing sound while the pointer moves over a separate
 * collider, and sorts horizontal pointer motion into left and right flags that pick an animator
 * trigger every tenth of a second. OnPointerDown starts a drag only when selfCollider is enabled,
 * and Awake disables it, so the brush ignores presses until something enables that collider.
 * OnPointerUp ends the drag, puts the brush back and re-enables the collider.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace KitchenScene
{
    public class PizzaBrushController:MonoBehaviour,IDragHandler, IPointerDownHandler, IPointerUpHandler
    {

        public string eggTransformName;
        
        public Collider selfCollider;
        
        public Animator animationController;
        
        public Action turnOnEggSliceCallBackAction;
        
        
        private float distanceToCamera;

        private Camera mainCamera;
        
        public Collider soundCallBack;

        public bool isDragging;

        private Vector3 initialPosition;
        
        /// <summary>
        /// Seconds between animation-trigger decisions in Update.
        /// </summary>
        private float draggingIntervalLength = 0.1f;
        
        /// <summary>
        /// Starts at 0, so the first dragged frame goes negative and picks a trigger at once.
        /// </summary>
        private float draggingIntervalCountDown;
        
        private bool hasDraggedLeft;
        
        private bool hasDraggedRight;

        private bool isPlayingLeft;
        
        private bool isPlayingRight;

        private bool isPlayingLoop;

        /// <summary>
        /// Previous frame's pointer position, used for the horizontal delta; reset to the press
        /// position in OnPointerDown.
        /// </summary>
        private Vector3 lastMousePosition = Vector2.zero;

        private AudioSource brushSound;

        /// <summary>
        /// Pointer position from the last frame the pointer was over soundCallBack, used to tell
        /// whether it has moved since.
        /// </summary>
        private Vector3 behindMousePosition= Vector3.zero;
        
        private void Awake()
        {
            mainCamera = BaseCameraController.currentCameraController.camera;
            
            draggingIntervalCountDown = 0;
            
            selfCollider = GetComponent<Collider>();
            selfCollider.enabled = false;

            animationController = GetComponent<Animator>();
        }

        private void Update()
        {
            if (isDragging)
            {
                var ray = mainCamera.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, out var hitInfo))
                {
                    if (hitInfo.transform.name == eggTransformName)
                    {
                        // Disabling the hit collider first keeps later raycasts from hitting it
                        // again, so each target fades, scales and fires the callback once.
                        hitInfo.transform.GetComponent<Collider>().enabled = false;
                        hitInfo.transform.GetComponent<LDFW.Tweener.LDFWTweenColor>().Play();
                        hitInfo.transform.GetComponent<LDFW.Tweener.LDFWTweenScale>().Play();
                        turnOnEggSliceCallBackAction();
                    }
                }

                if (soundCallBack.Raycast(ray,out var hitInfo1,10f))
                {
                    // Sound only starts while the pointer has moved since the last frame it was
                    // over soundCallBack.
                    if (behindMousePosition!=Input.mousePosition)
                    {
                        if (brushSound==null)
                        {
                            // The AudioSource is added on the first movement and reused for later
                            // ones.
                            brushSound = gameObject.AddComponent<AudioSource>();
                            brushSound.clip = BakingCommon.Singleton<SoundManager>.Instance.LoadSound("05017_1");
                            brushSound.Play();
                        }
                        else
                        {
                            if (!brushSound.isPlaying)
                            {
                                brushSound.Play();
                            }
                        }
                    }
                    else
                    {
                        if (brushSound!=null&&!brushSound.isPlaying)
                        {
                            brushSound.Stop();                        
                        }                        
                    }
                   
                    behindMousePosition = Input.mousePosition;
                }
                else
                {
                    if (brushSound!=null&&!brushSound.isPlaying)
                    {
                        brushSound.Stop();                        
                    }                        
                }
                
                draggingIntervalCountDown -= Time.deltaTime;
                // The first frame compares against the press position set in OnPointerDown.
                var delta = (Vector2)(Input.mousePosition - lastMousePosition);
                lastMousePosition = Input.mousePosition;
                
                // The movement must beat half a percent of the screen width to count; on a
                // 1080-pixel-wide screen that is 5.4 pixels in one frame.
                if (Mathf.Abs(delta.x)> Screen.width*0.005f)
                {
                    if (delta.x<0)
                    {
                        hasDraggedLeft = true;
                    }
                    else if (delta.x>0)
                    {
                        hasDraggedRight = true;
                    }
                }
                
                if (draggingIntervalCountDown < 0)
                {
                    draggingIntervalCountDown = draggingIntervalLength;
                    
                    
                    // The flags are cleared only in the last branch, so once both directions are
                    // set, successive ticks fire loop, then left, then right, then stop and clear
                    // everything.
                    if (hasDraggedLeft&&hasDraggedRight&&!isPlayingLoop)
                    {
                        isPlayingLoop = true;
                        animationController.SetTrigger("loop");
                    }
                    else if (hasDraggedLeft&&!isPlayingLeft)
                    {
                        isPlayingLeft = true;
                        animationController.SetTrigger("left");
                    }
                    else if (hasDraggedRight&&!isPlayingRight)
                    {
                        isPlayingRight = true;
                        animationController.SetTrigger("right");
                    }
                    else
                    {
                        hasDraggedRight = hasDraggedLeft = isPlayingLoop = isPlayingRight = isPlayingLeft = false;
                        animationController.SetTrigger("stop");
                    }
                    
                    
                }
                
                
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (isDragging)
            {
                // Uses the press-time straight-line distance, times 0.9, as depth in front of the
                // camera, so the brush is held a little nearer than where it was picked up.
                transform.position = mainCamera.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, distanceToCamera * 0.9f));
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // A second press during a drag is ignored, and a press while the collider is disabled
            // starts nothing.
            if (!isDragging&& selfCollider.enabled)
            {
                isDragging = true;
                this.initialPosition = transform.position;
                lastMousePosition = Input.mousePosition;

                // Measured once per press and reused for every OnDrag call of this drag.
                distanceToCamera = (transform.position - mainCamera.transform.position).magnitude;
                
                selfCollider.enabled = false;
                BakingCommon.Singleton<SoundManager>.Instance.PlaySound("08011", 0, true, false);

            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // The brushing sound is stopped on any release, even one that did not start a drag.
            if (brushSound!=null)
            {
                brushSound.Stop();                
            }
            
            if (isDragging)
            {
                isDragging = false;
                
                transform.position = initialPosition;
                selfCollider.enabled = true;
                animationController.SetTrigger("stop");
                BakingCommon.Singleton<SoundManager>.Instance.PlaySound("08012", 0, true, false);
            }
        }
    }
}
