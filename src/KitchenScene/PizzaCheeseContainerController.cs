/*
 * Lets the player pick up a cheese container and drag it at 0.8 of its press distance from the
 * camera, returning it to its start on release. While it is dragged, each frame raycasts from the
 * pointer; an object named cheeseTransformName gets its collider disabled, is lifted slightly, and
 * has its children activated with physics switched on. Then the callback fires and the container
 * plays its shake trigger and sound. Unlike the brush, a press starts a drag without checking
 * selfCollider. OpenTop is separate: it plays the open trigger and a sound, then starts a delayed
 * position tween on topJoint.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace KitchenScene
{
    public class PizzaCheeseContainerController : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
    {
        public string cheeseTransformName;
        
        public Transform topJoint;
        
        public Action turnOnCheeseCallBackAction;

        public Animator animationController;

        public Collider selfCollider;
        
        
        private Camera mainCamera;
        
        private Vector3 initialPosition;
        
        private float distanceToCamera;


        public bool isDragging;

        private void Awake()
        {
            mainCamera = BaseCameraController.currentCameraController.camera;

            selfCollider = GetComponent<Collider>();

            animationController = GetComponent<Animator>();
        }

        private void Update()
        {
            if (isDragging)
            {
                var ray = mainCamera.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, out var hitInfo))
                {
                    var hitTransform = hitInfo.transform;
                    
                    if (hitTransform.name == cheeseTransformName)
                    {
                        // With its collider off, the target can't be hit again, so the reveal and
                        // callback run once per target.
                        hitTransform.GetComponent<Collider>().enabled = false;
                        hitTransform.position += Vector3.up * 0.1f;
                        // The child count is read once; each child must have a Rigidbody, and
                        // turning off isKinematic lets physics move them.
                        for (int i = 0, length = hitTransform.childCount; i < length; i++)
                        {
                            hitTransform.GetChild(i).gameObject.SetActive(true);
                            hitTransform.GetChild(i).GetComponent<Rigidbody>().isKinematic = false;
                        }
                        turnOnCheeseCallBackAction();
                        PlayShakeAnimation();
                    }
                }
            }
        }

        public void OpenTop()
        {
            animationController.SetTrigger("open");
            BakingCommon.Singleton<SoundManager>.Instance.PlaySound("08013", 0, true, false);

            // topJoint must carry an LDFWTweenPosition component.
            topJoint.GetComponent<LDFW.Tweener.LDFWTweenPosition>().PlayWithDelay();
        }
        
        public void OnDrag(PointerEventData eventData)
        {
            if (isDragging)
            {
                // Depth is the press-time distance times 0.8, so the container is held nearer the
                // camera than its start.
                transform.position = mainCamera.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, distanceToCamera * 0.8f));
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (!isDragging)
            {
                isDragging = true;
                initialPosition = transform.position;
                transform.localScale = Vector3.one * 0.5f;
                // Measured once per press and reused by OnDrag until release.
                distanceToCamera = (mainCamera.transform.position - transform.position).magnitude;
                
                selfCollider.enabled = false;
                animationController.SetTrigger("pick_up");
                transform.localScale = Vector3.one * 1;
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (isDragging)
            {
                isDragging = false;
                // The container goes back to where the press began.
                transform.position = initialPosition;
                transform.localScale = Vector3.one;
                selfCollider.enabled = true;
                
                animationController.SetTrigger("stop");
                transform.localScale = Vector3.one;
            }
        }
        
        public void PlayShakeAnimation()
        {
            animationController.SetTrigger("shake");
            BakingCommon.Singleton<SoundManager>.Instance.PlaySound("08015", 0, true, false);

        }
    }
}
