/*
 * Runs the present-box sequence. Reset restarts the box's entrance tween and waiting effect. Three
 * presses, routed from inputDetector, fire the Animator triggers click1 to click3 with delayed
 * particles and sounds. The third press also switches the panel background and sets isOpen.
 * ShowCharactersCheer is a coroutine that shrinks the box, pops in MiaoMiao and its cloth, places
 * up to four cheer characters that match those seated on the reference chairs, plays their cheers,
 * and flies the present toward MiaoMiao. DisplayPresents plays the tweens already on the present.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using BakingCommon;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using UnityEngine.SceneManagement;
using LDFW.Tweener;

namespace GardenScene
{
    /// <summary>
    /// Garden场景礼物盒控制器类
    /// </summary>
    public class GardenScenePresentBoxController : Singleton<GardenScenePresentBoxController>
    {
        /// <summary>
        /// Counts presses since Reset and is incremented before each press is handled. Presses
        /// after the third still fire triggers such as "click4" but play no effect or sound.
        /// </summary>
        public int clickCount;
        public Animator animator;
        /// <summary>
        /// Set true by the third press and by DisplayPresents. Nothing in this class sets it back
        /// to false.
        /// </summary>
        public bool isOpen;
        public Transform presentTransform;
        public BaseInputDetector inputDetector;

        public ParticleSystem waitingEffect;
        public ParticleSystem click1Effect;
        public ParticleSystem click2Effect;
        public ParticleSystem click3Effect;
        public Transform boxPresentingEffect;
        public Transform presentPresentingEffect;
        public Transform ribbonEffect;
        
        public RectTransform rectTransform;
        public LDFWTweenPosition positionTweener;

        public Camera uiCamera;
        public Camera presentCamera;
        public Animator MiaoMiao;
        public Animator MiaoMiaoCloth;

        public List<Animator> CheerCharacters;

        protected void Awake()
        {
            base.Awake();

            // Puts the box at the tween's start value, so positionTweener.Play in Reset begins
            // from where the box already stands.
            transform.localPosition = positionTweener.fromValue;
            animator = GetComponent<Animator>();
            waitingEffect.Stop();
            click1Effect.Stop();
            click2Effect.Stop();
            click3Effect.Stop();
            boxPresentingEffect.gameObject.SetActive(false);
            presentPresentingEffect.gameObject.SetActive(false);
            waitingEffect.gameObject.SetActive(false);
            click1Effect.gameObject.SetActive(false);
            click2Effect.gameObject.SetActive(false);
            click3Effect.gameObject.SetActive(false);
            rectTransform = transform as RectTransform;
            // OnPointerDown is given as the sixth callback and the other five are null.
            inputDetector.InitActions(null, null, null, null, null, OnPointerDown);
            ribbonEffect.gameObject.SetActive(false);
        }

        public void Reset()
        {
            clickCount = 0;
            // Restores the scale of 450, because ShowCharactersCheer shrinks the box to 0.
            transform.localScale = Vector3.one * 450;
            waitingEffect.gameObject.SetActive(true);
            waitingEffect.Play();
            positionTweener.Play();
            
            SoundManager.Instance.PlaySound("10012");
        }

        /// <summary>
        /// 礼物盒门被点击时
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerDown(PointerEventData eventData)
        {
            // Pre-increment: the first press makes clickCount 1 and fires "click1", the second
            // fires "click2", and so on.
            animator.SetTrigger("click" + ++clickCount);
            if (clickCount == 1)
            {
                StartCoroutine(DelayShowEffect(click1Effect, 0));
                SoundManager.Instance.PlaySound("10013_1");
                return;
            }
            if (clickCount == 2)
            {
                // The press effects start after different delays: none for the first, 0.88 s for
                // the second and 0.8 s for the third.
                StartCoroutine(DelayShowEffect(click2Effect, 0.88f));
                SoundManager.Instance.PlaySound("10013_2");
                return;
            }
            if (clickCount == 3)
            {
                GardenScenePresentBoxPanelController.Instance.SwitchBackground(true);
                StartCoroutine(DelayShowEffect(click3Effect, 0.8f));
                SoundManager.Instance.PlaySound("10013_3");
                isOpen = true;
                return;
            }
        }

        /// <summary>
        /// 延时开启特效
        /// </summary>
        /// <param name="effect"></param>
        /// <param name="delay"></param>
        /// <returns></returns>
        private IEnumerator DelayShowEffect(ParticleSystem effect, float delay)
        {
            yield return new WaitForSeconds(delay);

            effect.gameObject.SetActive(true);
            effect.Play();
        }

        /// <summary>
        /// 展示角色欢呼
        /// </summary>
        /// <returns></returns>
        public IEnumerator ShowCharactersCheer()
        {
            SwitchBoxPresentingEffect(false);
            // Swaps the background clip for a non-looping one, so the scene's music ends after
            // this clip.
            GardenSceneGameManager.Instance.backgroundAudioSource.clip = SoundManager.Instance.LoadSound("10013_5");
            GardenSceneGameManager.Instance.backgroundAudioSource.loop = false;
            GardenSceneGameManager.Instance.backgroundAudioSource.Play();

            // MiaoMiao and its cloth both start at zero scale at (0,100,1005). Each grows to 300
            // in 1 s while hopping to local y 200 and back to 0, 0.5 s each way.
            MiaoMiao.transform.localScale = Vector3.zero;
            MiaoMiao.transform.localPosition = new Vector3(0, 100, 1005);
            MiaoMiao.gameObject.SetActive(true);
            MiaoMiao.transform.DOScale(300, 1f);
            SoundManager.Instance.PlaySound("10013_4");

            MiaoMiaoCloth.transform.localScale = Vector3.zero;
            MiaoMiaoCloth.transform.localPosition = new Vector3(0, 100, 1005);
            MiaoMiaoCloth.gameObject.SetActive(true);
            MiaoMiaoCloth.transform.DOScale(300, 1f);
            MiaoMiao.transform.DOLocalMoveY(200, 0.5f).SetEase(Ease.OutQuad).OnComplete(delegate ()
            {
                MiaoMiao.transform.DOLocalMoveY(0, 0.5f).SetEase(Ease.InQuad);
            });
            MiaoMiaoCloth.transform.DOLocalMoveY(200, 0.5f).SetEase(Ease.OutQuad).OnComplete(delegate ()
            {
                MiaoMiaoCloth.transform.DOLocalMoveY(0, 0.5f).SetEase(Ease.InQuad);
            });

            yield return new WaitForSeconds(0.5f);
            // Starts shrinking the box to 0 over 1 s, half a second after the hop begins.
            transform.DOScale(0, 1);

            waitingEffect.Stop();
            yield return new WaitForSeconds(2);

            // Four slot positions and matching facing angles. The i-th matched character takes
            // slot i, and its y is overridden to 150 so it drops to 0 over 2 s.
            Vector3[] targetVectors = new[] { new Vector3(350.0174f, 0.0004f, 1200.264f), new Vector3(193.0399f, 0.0004f, 1505.784f), new Vector3(-208.4483f, 0.0004f, 1456.688f), new Vector3(-350f, 0.0004f, 1200f) };
            Vector3[] eulerAngles = new[] { new Vector3(0f, -120f, 0f), new Vector3(0f, -150f, 0f), new Vector3(0f, -220f, 0f), new Vector3(0f, -240f, 0f) };
            // Builds " _Type_ " tokens from each chair's current character. For example, types A
            // and B give "  _A_  _B_ ". Characters are matched by whether this text contains their
            // Animator object's name.
            var characterString = " ";
            foreach (var referencePosition in ReferencePositionParentController.Instance.chairTransformList)
            {
                // The 'as' cast gives null for any chair transform that is not a
                // ReferencePositionChairController, and the member access then throws.
                characterString += " _" + ((referencePosition as ReferencePositionChairController)).currentCharacter.characterType.ToString() + "_ ";
            }
            DebugLogger.Log("CharacterString = " + characterString);
            int i = 0;
            for (int j = 0; j < CheerCharacters.Count; j++)
            {
                // i < 4 limits the matches to the four slots. Later matches stay inactive and keep
                // their current transform.
                if (characterString.Contains(CheerCharacters[j].name) && i < 4)
                {
                    var targetVector3 = targetVectors[i];
                    targetVector3.y = 150;
                    CheerCharacters[j].transform.localPosition = targetVector3;
                    CheerCharacters[j].transform.DOLocalMoveY(0, 2f);
                    CheerCharacters[j].transform.localScale = Vector3.zero;
                    CheerCharacters[j].transform.localEulerAngles = eulerAngles[i];
                    CheerCharacters[j].gameObject.SetActive(true);
                    CheerCharacters[j].transform.DOScale(300, 1f);
                    i++;
                }
            }
            SoundManager.Instance.PlaySound("10014");
            yield return new WaitForSeconds(2);
            ribbonEffect.gameObject.SetActive(true);
            SoundManager.Instance.PlaySound("10083");
            for (int j = 0; j < CheerCharacters.Count; j++)
            {
                // Every listed character gets the Cheer trigger, matched or not. A voice sound
                // plays only for matched characters and is chosen by list index 0 to 7. Index 8 or
                // higher plays none.
                CheerCharacters[j].SetTrigger("Cheer");
                if (characterString.Contains(CheerCharacters[j].name))
                {
                    switch (j)
                    {
                        case 0:
                            SoundManager.Instance.PlaySound("10033");
                            break;
                        case 1:
                            SoundManager.Instance.PlaySound("10040");
                            break;
                        case 2:
                            SoundManager.Instance.PlaySound("10047");
                            break;
                        case 3:
                            SoundManager.Instance.PlaySound("10061");
                            break;
                        case 4:
                            SoundManager.Instance.PlaySound("10054");
                            break;
                        case 5:
                            SoundManager.Instance.PlaySound("10026");
                            break;
                        case 6:
                            SoundManager.Instance.PlaySound("10068");
                            break;
                        case 7:
                            SoundManager.Instance.PlaySound("10019");
                            break;
                    }
                }
            }
            MiaoMiao.SetTrigger("Cheer");
            MiaoMiaoCloth.SetTrigger("Cheer");
            SoundManager.Instance.PlaySound("10082");

            var screenPoint = uiCamera.WorldToScreenPoint(presentTransform.position);
            // Keeps the present at the same screen spot it had under the UI camera. Its depth in
            // presentCamera is set to 0.9 of the distance to MiaoMiao, so a distance of 1000 gives
            // a depth of 900.
            screenPoint.z = (presentCamera.transform.position - MiaoMiao.transform.position).magnitude * 0.9f;
            presentTransform.position = presentCamera.ScreenToWorldPoint(screenPoint);

            // The target takes MiaoMiao's x and y but keeps the present's new z, so the flight
            // stays in that depth plane.
            var targetPosition = MiaoMiao.transform.position;
            targetPosition.z = presentTransform.position.z;
            GardenSceneUICanvasController.Instance.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
            // New tween components are added on every run. The present moves for 1.5 s and shrinks
            // to zero in 1.2 s, so it has vanished before it arrives.
            presentTransform.gameObject.AddComponent<LDFWTweenWorldPosition>().Init(presentTransform.position, targetPosition, 1.5f, 0, true);
            presentTransform.gameObject.AddComponent<LDFWTweenScale>().Init(presentTransform.localScale, Vector3.zero, 1.2f, 0, true);

            SwitchPresentPresentingEffect(false);

            // A caller that yields on this coroutine resumes only after this last 3 s wait.
            yield return new WaitForSeconds(3f);
        }

        /// <summary>
        /// 展示礼物
        /// </summary>
        public void DisplayPresents()
        {
            // The present must already carry LDFWTweenScale and LDFWTweenPosition components.
            // Otherwise GetComponent returns null and Play throws.
            presentTransform.GetComponent<LDFW.Tweener.LDFWTweenScale>().Play();
            presentTransform.GetComponent<LDFW.Tweener.LDFWTweenPosition>().Play();
            SwitchBoxPresentingEffect(true);
            isOpen = true;
        }

        public void SwitchBoxPresentingEffect(bool state)
        {
            boxPresentingEffect.gameObject.SetActive(state);
        }

        public void SwitchPresentPresentingEffect(bool state)
        {
            presentPresentingEffect.gameObject.SetActive(state);
        }
    }
}
