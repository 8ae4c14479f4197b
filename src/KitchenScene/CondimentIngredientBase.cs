/*
 * Lets the player drag a condiment with the mouse over a target collider and pour it, adding up
 * pour time until it counts as done. Update drives each drag: a mouse-down on the object's own
 * collider starts it, held frames move the object through UpdatePosition and ask
 * PourDetectionCallback whether it is in the zone, and UpdateParticles decides whether pouring is
 * happening. ReleaseDrag ends every drag and then hands the object either to FlyOffFunction,
 * followed by OnComplete, or to PutBackFunction. The three delegates default to the static methods
 * at the end, which block dragging through canDragInternally while they tween.
 */
using System;
using DG.Tweening;
using UnityEngine;
using XLua;

namespace KitchenScene
{
    public class CondimentIngredientBase : MonoBehaviour, ICondiment
    {
        public Collider selfCollider;
        public Collider targetCollider;

        /// <summary>
        /// Shifts the drag plane: UpdatePosition takes its screen depth from the point zOffset
        /// along world forward from origin, not from origin itself.
        /// </summary>
        public float zOffset = 0.5f;
        /// <summary>
        /// Seconds the object may stay outside the target zone, after having entered it, before the
        /// drag is released automatically; pourOutsideTime counts this down.
        /// </summary>
        public float pourToleranceTime = 0.5f;
        public ParticleSystem pouringParticles;
        public string effectSound;
        /// <summary>
        /// Seconds of in-zone time within one drag before UpdateParticles runs and pouring can
        /// begin.
        /// </summary>
        public float pourParticlesDelay = 0.5f;
        /// <summary>
        /// Pour seconds needed: ReleaseDrag completes only when pourAccumulatedTime exceeds this,
        /// and GetCurrentProgress divides by it.
        /// </summary>
        public float completeDuration = 2f;
        public Vector3 flyOffOffset;
        public bool autoDestroyWhenCompleted = false;
        /// <summary>
        /// Liquid condiments start pouring as soon as the delay passes; others pour only while
        /// moving vertically.
        /// </summary>
        public bool isLiquidCondiment = false;

        protected Vector3 origin;
        protected Vector3 dragOffset;
        protected float pourOutsideTime;
        protected bool beenInZoneOnce;
        protected Vector3 lastPosition;
        protected bool canDragInternally;
        protected bool pourState;
        protected bool sprayedOnce;
        /// <summary>
        /// Grace time after a solid condiment stops moving before pouring stops; each moving frame
        /// refills it to 0.1 s.
        /// </summary>
        protected float pourStateTimeRemain;
        protected float dragTime;
        /// <summary>
        /// Summed over pouring frames; ReleaseDrag does not reset it, so it accumulates across
        /// drags.
        /// </summary>
        protected float pourAccumulatedTime;


        public event EventHandler OnComplete;
        public event EventHandler OnDragStart;
        public event EventHandler OnDragEnd;
        public event EventHandler OnInZone;
        public event EventHandler OnSprayStart;
        public event EventHandler<CondimentPourEventArgs> PourState;

        public Func<CondimentIngredientBase, bool> PourDetectionCallback { get; set; }
        public Action<CondimentIngredientBase, Vector3> PutBackFunction { get; set; }
        public Func<CondimentIngredientBase, Vector3, float> FlyOffFunction { get; set; }

        protected AudioSource aud;


        public bool IsDragging
        {
            get { return this.isDragging; }
            private set { this.isDragging = value; }
        }

        public bool IsPouring
        {
            get { return isPouring; }
            private set { isPouring = value; }
        }

        public bool IsEnd
        {
            get { return isEnd; }
            private set { isEnd = value; }
        }

        /// <summary>
        /// Dragging needs both the public flag and canDragInternally, which the default put-back
        /// and fly-off functions clear while they move the object.
        /// </summary>
        public bool CanDrag
        {
            get { return this.canDrag && this.canDragInternally; }
            set { this.canDrag = value; }
        }

        private bool isDragging;
        private bool isPouring;
        private bool isEnd;
        private bool canDrag = true;

        public bool IsPour
        {
            get { return pourState; }
        }

        /// <summary>
        /// Installs the default strategies; callers can swap them through the properties
        /// afterwards.
        /// </summary>
        public CondimentIngredientBase()
        {
            PourDetectionCallback = DefaultDetectionCallback;
            PutBackFunction = DefaultPutBackFunction;
            FlyOffFunction = DefaultFlyOffFunction;
        }

        protected virtual void Start()
        {
            // The collider comes from the field, then this object, then its children; Update
            // compares raycast hits against it.
            if (selfCollider == null)
            {
                this.selfCollider = GetComponent<Collider>();
            }

            if (selfCollider == null)
            {
                this.selfCollider = this.GetComponentInChildren<Collider>();
            }

            this.aud = GetComponent<AudioSource>();
            if (this.aud == null)
            {
                this.aud = this.gameObject.AddComponent<AudioSource>();
            }

            // The sound loops, so it keeps playing for the whole pour until it is stopped.
            aud.clip = BakingCommon.Singleton<SoundManager>.Instance.LoadSound(effectSound);
            aud.loop = true;
            pourOutsideTime = pourToleranceTime;
            canDragInternally = true;
        }
        
        protected virtual void Update()
        {
            // When dragging is disabled mid-drag, the drag is released at once, so the completion
            // or put-back logic still runs.
            if (!CanDrag)
            {
                if (IsDragging)
                {
                    ReleaseDrag();
                }
                return;
            }
            if (Input.GetMouseButton(0))
            {
                if (Input.GetMouseButtonDown(0))
                {
                    Ray ray = KitchenSceneMainCameraController.Instance.camera.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hitInfo;
                    // Only a hit on this condiment's own collider within 10 units starts a drag.
                    if (Physics.Raycast(ray, out hitInfo, 10) && hitInfo.collider == selfCollider)
                    {
                        origin = transform.position;
                        Vector3 target = Input.mousePosition;
                        Vector3 holder =
                            KitchenSceneMainCameraController.Instance.camera.WorldToScreenPoint(origin);
                        target.z = holder.z;
                        Vector3 world = KitchenSceneMainCameraController.Instance.camera.ScreenToWorldPoint(target);
                        // Offset between the grab point and the pivot, measured at the object's
                        // own screen depth, so the object keeps its place relative to the cursor.
                        dragOffset = world - origin;
                        UpdatePosition();
                        IsDragging = true;
                        OnDragStart?.Invoke(this, EventArgs.Empty);
                    }
                    
                }
                else if(IsDragging)
                {
                    // Stored before moving so UpdateParticles can measure this frame's
                    // displacement.
                    lastPosition = transform.position;
                    UpdatePosition();
                    bool inZone = false;
                    if (PourDetectionCallback != null)
                    {
                        inZone = PourDetectionCallback(this);
                    }

                    if (inZone)
                    {
                        if (!beenInZoneOnce)
                        {
                            beenInZoneOnce = true;
                            OnInZone?.Invoke(this, EventArgs.Empty);
                        }
                        // Each in-zone frame refills the outside tolerance.
                        pourOutsideTime = pourToleranceTime;
                        if (beenInZoneOnce)
                        {
                            dragTime += Time.deltaTime;
                        }
                        
                        // For example, with pourParticlesDelay at 0.5, pouring is checked from the
                        // first frame after half a second of in-zone time.
                        if (dragTime > pourParticlesDelay)
                        {
                            UpdateParticles();
                            if (pourState)
                            {
                                // Only pouring frames count toward completion.
                                pourAccumulatedTime += Time.deltaTime;
                                if (aud != null && aud.clip != null && !aud.isPlaying) aud.Play();
                                if (!sprayedOnce)
                                {
                                    sprayedOnce = true;
                                    OnSprayStart?.Invoke(this, EventArgs.Empty);
                                }
                            }
                        }
                    }
                    else if(beenInZoneOnce)
                    {
                        // After the first entry, leaving the zone counts down the tolerance; with
                        // 0.5 s, staying out for more than about half a second ends the drag.
                        // Before the first entry, time outside has no effect.
                        if (pourOutsideTime > 0)
                        {
                            pourOutsideTime -= Time.deltaTime;
                        } 
                        else 
                        {
                            ReleaseDrag();
                        }
                        
                    }
                }
                

                
            }
            else if (Input.GetMouseButtonUp(0) && IsDragging)
            {
                // Releasing the mouse ends the drag.
                ReleaseDrag();
            }

            

        }

        protected virtual void UpdatePosition()
        {
            // Projects the cursor onto the depth plane through origin plus zOffset forward, then
            // subtracts dragOffset.
            Vector3 target = Input.mousePosition;
            Vector3 holder =
                KitchenSceneMainCameraController.Instance.camera.WorldToScreenPoint(origin +
                                                       (Vector3.forward * zOffset));
            target.z = holder.z;

            Vector3 world = KitchenSceneMainCameraController.Instance.camera.ScreenToWorldPoint(target);
            transform.position = world - dragOffset;
        }

        protected virtual void ReleaseDrag()
        {
            DebugLogger.Log("release drag" + pourAccumulatedTime);
            // Resets per-drag state and raises OnDragEnd before choosing the outcome, so listeners
            // see the drag end first.
            dragTime = 0;
            pourState = false;
            IsDragging = false;

            beenInZoneOnce = false;
            sprayedOnce = false;
            pourOutsideTime = pourToleranceTime;
            OnDragEnd?.Invoke(this, EventArgs.Empty);

            // For example, with completeDuration at 2, 2.1 s accumulated gives a fly-off, while
            // 1.9 s puts the object back at origin.
            if (pourAccumulatedTime > completeDuration)
            {
                IsEnd = true;
                float duration = FlyOffFunction(this, transform.position + flyOffOffset);
                // Waits the duration returned by FlyOffFunction, so OnComplete fires after the
                // fly-off motion.
                DOVirtual.DelayedCall(duration, () =>
                {
                    OnComplete?.Invoke(this, EventArgs.Empty);
                    if (autoDestroyWhenCompleted)
                    {
                        Destroy(this.gameObject);
                    }
                    pouringParticles.Stop();
                    aud.Stop();
                });
            }
            else
            {
                PutBackFunction(this, origin);
            }
        }

        protected virtual void UpdateParticles()
        {
            // Liquid path: pouring starts once and is not stopped here; only ReleaseDrag clears
            // pourState.
            if (isLiquidCondiment)
            {
                if (!pourState)
                {
                    pourState = true;

                    pouringParticles.Play();
                    if (aud != null && aud.clip != null && !aud.isPlaying) aud.Play();
                    PourState?.Invoke(this, new CondimentPourEventArgs(pourState));
                }
                return;
            }
            // The solid path keeps only the vertical part of this frame's movement, up or down.
            Vector3 worldDisplacement = transform.position - lastPosition;
            worldDisplacement = Vector3.Project(worldDisplacement, Vector3.down);
            bool lastState = pourState;
            if (!pourState)
            {
                // The threshold is squared: 0.000001 means more than 0.001 world units of vertical
                // movement in one frame.
                pourState = (worldDisplacement.sqrMagnitude > 0.000001f);
            }
            else
            {
                bool stop = (worldDisplacement.sqrMagnitude < 0.000001f);
                if (stop)
                {
                    // Stopped frames drain the grace time; pouring ends on the first stopped frame
                    // after it reaches zero.
                    if (pourStateTimeRemain > 0)
                    {
                        pourStateTimeRemain -= Time.deltaTime;
                    }
                    else
                    {
                        pourState = false;
                    }
                }
                else
                {
                    pourStateTimeRemain = 0.1f;
                }

               
            }

            // Particles, sound and PourState listeners change only on transitions, not on every
            // frame.
            if (lastState != pourState)
            {
                if (!pourState)
                {
                    pouringParticles.Stop();
                    aud.Stop();
                }
                else
                {
                    pouringParticles.Play();
                   
                }
                PourState?.Invoke(this, new CondimentPourEventArgs(pourState));
            }
            
        }

        /// <summary>
        /// Returns true when any collider under the cursor within 10 units is targetCollider, even
        /// if others are hit first, such as the dragged condiment itself.
        /// </summary>
        public static bool DefaultDetectionCallback(CondimentIngredientBase condiment)
        {
            Ray ray = KitchenSceneMainCameraController.Instance.camera.ScreenPointToRay(Input.mousePosition);
            RaycastHit[] hitInfos = Physics.RaycastAll(ray, 10f);
            foreach (RaycastHit info in hitInfos)
            {
                if (info.collider == condiment.targetCollider)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Stops the effects and blocks dragging during the 0.5 s return tween; the tween's
        /// completion callback re-enables it.
        /// </summary>
        public static void DefaultPutBackFunction(CondimentIngredientBase condiment, Vector3 origin)
        {
            condiment.aud.Stop();
            condiment.pouringParticles.Stop();
            condiment.canDragInternally = false;
            condiment.transform.DOMove(origin, 0.5f).OnComplete(()=> {
                condiment.canDragInternally = true;
            });
        }

        /// <summary>
        /// Returns 1.3, the 0.3 s delay plus the 1 s move, which ReleaseDrag waits before
        /// completing; canDragInternally is not restored here, so the condiment stays undraggable.
        /// </summary>
        public static float DefaultFlyOffFunction(CondimentIngredientBase condiment, Vector3 flyOffPosition)
        {
            condiment.aud.Stop();
            condiment.pouringParticles.Stop();
            condiment.canDragInternally = false;
            Tweener tweener= condiment.transform.DOMove(flyOffPosition, 1f).SetDelay(0.3f);
            return 1.3f;
        }
        
        /// <summary>
        /// Ratio of pour time to completeDuration; for example, 1 s out of 2 gives 0.5, and the
        /// value can go above 1.
        /// </summary>
        public float GetCurrentProgress()
        {
            return this.pourAccumulatedTime / completeDuration;
        }
    }
}
