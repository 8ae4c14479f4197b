/*
 * Lets the player press, hold and drag a 3D fan. While it is held, it plays a looping blowing
 * sound, fires the animator's pushdown trigger and tells FanStepController to stop the per-pudding
 * steam effects; on release it reverses all three. Dragging in the lower half of the screen swings
 * the fan's parent and its blowing effect around the Y axis between 0 and 60 degrees. Init must
 * run before any drag, because the drag math depends on the values it computes.
 */
using UnityEngine.EventSystems;
using LDFW.Tweener;
using UnityEngine;

namespace KitchenScene
{
    public class FanController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        /// <summary>
        /// Polled every frame by FanStepController.MainProcedure, which only advances its timer
        /// while this is true.
        /// </summary>
        public bool isPushedDown;
        public FanStepController fanStepController;
        public Transform blowingEffect;

        private Collider selfCollider;
        private Animator animator;

        private AudioSource fanBlowingAudioSource;

        private Vector2 screenCenter;
        /// <summary>
        /// Absolute angle from the screen center to the bottom-left screen corner; drags nearer to
        /// horizontal than this are ignored.
        /// </summary>
        private float minAngle;

        private void Awake()
        {
            animator = GetComponent<Animator>();
            selfCollider = GetComponent<Collider>();
        }

        public void Init()
        {
            selfCollider.enabled = true;
            screenCenter = new Vector2(Screen.width / 2f, Screen.height / 2f);
            minAngle = Mathf.Abs(CommonFunctions.CalculateAngleBasedOnTwoPoints(screenCenter, Vector2.zero));

            // Tweens the parent to a fixed local position; MainProcedure waits 1.5 seconds for
            // this before showing the progress bar.
            transform.parent.gameObject.AddComponent<LDFWTweenPosition>().InitAutoDestroyComponent(transform.parent.transform.localPosition, new Vector3(-0.077f, 0.553f, 0.389f));
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // The flag makes repeated press events start the sounds and animation only once per
            // press.
            if (isPushedDown == false)
            {
                isPushedDown = true;

                BakingCommon.Singleton<SoundManager>.Instance.PlaySound("03018_1");//电扇开启并吹风时需切换一声
                BakingCommon.Singleton<SoundManager>.Instance.PlaySound("03019");//开启电扇

                // The looping source is created on the first press and reused on later presses.
                if (fanBlowingAudioSource == null)
                {
                    fanBlowingAudioSource = gameObject.AddComponent<AudioSource>();
                    fanBlowingAudioSource.clip = BakingCommon.Singleton<SoundManager>.Instance.LoadSound("03020");
                    fanBlowingAudioSource.loop = true;
                    fanBlowingAudioSource.Play();
                }
                else
                {
                    fanBlowingAudioSource.Play();
                }

                StartBlowAnimation();
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (isPushedDown == true)
            {
                isPushedDown = false;

                BakingCommon.Singleton<SoundManager>.Instance.PlaySound("03018_2");//电风扇没有吹风时需切换一次声音
                BakingCommon.Singleton<SoundManager>.Instance.PlaySound("03021");//关闭电扇

                if(fanBlowingAudioSource!=null)
                {
                    fanBlowingAudioSource.Stop();
                }

                StopBlowAnimation();
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            Vector2 current = Input.mousePosition;
            if (current.y < screenCenter.y)//说明这个点在第1，2象限内
            {
                float angle = CommonFunctions.CalculateAngleBasedOnTwoPoints(screenCenter, current);

                if (Mathf.Abs(angle) > minAngle)
                {
                    float rotateAngle;
                    if (angle >= 0)//在第1象限
                    {
                        // Maps the drag to the range 0 to 2*(90-minAngle). For example, with
                        // minAngle 30 and angle 60, rotateAngle is 30+60=90, subAngle is
                        // 90/120=0.75 and the yaw is 45 degrees; with angle -60, rotateAngle is
                        // 60-30=30, subAngle is 0.25 and the yaw is 15.
                        rotateAngle = (90 - angle) + (90 - minAngle);
                    }
                    else//在第2象限
                    {
                        rotateAngle = -angle - minAngle;
                    }

                    float subAngle = rotateAngle / ((90 - minAngle) * 2);
                    transform.parent.transform.localEulerAngles = new Vector3(0, subAngle * 60, 0);
                    blowingEffect.transform.localEulerAngles = new Vector3(-89.981f, subAngle * 60, -32.668f);
                }
            }
        }

        public void StartBlowAnimation()
        {
            fanStepController.SwitchIndividualBlowingEffects(false);
            animator.SetTrigger("pushdown");
        }

        public void StopBlowAnimation()
        {
            fanStepController.SwitchIndividualBlowingEffects(true);
            animator.SetTrigger("release");
        }
        
        /// <summary>
        /// Stops only the looping sound, leaving isPushedDown and the animator untouched.
        /// </summary>
        public void StopFenSound()
        {
            if (fanBlowingAudioSource != null)
            {
                fanBlowingAudioSource.Stop();
            }
        }
    }
    
}
