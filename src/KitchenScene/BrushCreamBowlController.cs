/*
 * A cream bowl whose Animator plays the dip motion. PrepareKnifeController gathers the cream and
 * knife parts under the bowl and plays the dip. After one second it hands the bowl to the brush
 * tool, turns the Animator off and detaches the knife with the cream attached. It also owns a
 * lazily created brush sound.
 */
using UnityEngine;
using System.Collections;

namespace KitchenScene
{
    /// <summary>
    /// 刷子奶油栏位控制器
    /// </summary>
	public class BrushCreamBowlController : BrushBowlController
    {
        public Transform creamRenderer;
        public Transform creamJoint;

        public Transform knifeRenderer;
        public Transform knifeJoint;

        public AudioSource brushSound;

        Animator animatorController;

        protected void Awake()
        {
            base.Awake();

            animatorController = GetComponent<Animator>();
            // The Animator stays off until the dip sequence needs it, so the parts keep their
            // scene poses.
            SwitchAnimatorController(false);
        }

        public void SwitchAnimatorController(bool state)
        {
            animatorController.enabled = state;
        }

        public void PrepareKnifeController()
        {
            // Stopping first makes a repeated call restart the sequence instead of running two at
            // once.
            StopAllCoroutines();
            StartCoroutine(PrepareKnifeControllerCoroutine());
        }

        IEnumerator PrepareKnifeControllerCoroutine()
        {
            // All four parts go under the bowl so the Animator can move them together.
            creamRenderer.SetParent(transform);
            creamJoint.SetParent(transform);
            knifeRenderer.SetParent(transform);
            knifeJoint.SetParent(transform);

            SwitchAnimatorController(true);
            animatorController.SetTrigger("dipCream");

            SoundManager.Instance.PlaySound("09001", 0, true);

            yield return new WaitForSeconds(1);

            brushToolController.Init(this);
            SwitchAnimatorController(false);

            // Cream goes under the knife joint, and the knife joint moves to the scene root, so
            // the cream travels with the knife.
            creamJoint.SetParent(knifeJoint);
            knifeJoint.SetParent(null);
        }

        public void PlayBrushSound()
        {
            // Created once and reused. A playing sound is left running rather than restarted.
            if(brushSound != null)
            {
                if (!brushSound.isPlaying)
                {
                    brushSound.Play();
                }
            }
            else
            {
                brushSound = gameObject.AddComponent<AudioSource>();
                brushSound.clip = SoundManager.Instance.LoadSound("09002_1");
                brushSound.Play();
            }
        }

        public void StopBrushSound()
        {
            if(brushSound != null)
            {
                if (brushSound.isPlaying)
                {
                    brushSound.Stop();
                }
            }
        }
	}
}
