/*
 * Runs the pudding-cooling step. It takes the previous step's pudding and splits its children
 * under IngredientParent, giving each one a steam particle effect, then lets the player hold the
 * fan until enough blowing time has built up. The base CookingStepController runs LoadIngredient
 * and then MainProcedure from stepActionList. While the fan is held, the shared blowingEffect
 * plays and every steam effect stops; on release they swap back. At the end the pieces move under
 * a new ResultParent, which is stored in cachedTransform.
 */
using LDFW.Tweener;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace KitchenScene
{
    public class FanStepController : CookingStepController
    {
        protected Transform generalParent;
        protected Transform ingredientParent;

        protected FanController fanController;

        protected ParticleSystem blowingEffect;

        protected List<ParticleSystem> individualBlowingEffectList;

        /// <summary>
        /// Looks up scene children by fixed names, so renaming GeneralParent, IngredientParent,
        /// FanParent/Fan or BlowingEffect breaks the step; the two scene objects are added to the
        /// inherited hiddenObjects list.
        /// </summary>
        protected void Awake()
        {
            base.Awake();
            generalParent = transform.Find("GeneralParent");
            ingredientParent = generalParent.Find("IngredientParent");
            Transform fanParent = generalParent.Find("FanParent");
            fanController = fanParent.Find("Fan").GetComponent<FanController>();
            blowingEffect = generalParent.Find("BlowingEffect").GetComponent<ParticleSystem>();
            hiddenObjects.Add(GameObject.Find("SceneObjects/ganmianzhang"));
            hiddenObjects.Add(GameObject.Find("Tools/jiaodian"));
        }

        public override IEnumerator StartStepProcedure(System.Action start, System.Action end, System.Action callBack)
        {
            // Order matters: MainProcedure expects IngredientParent to be filled and
            // individualBlowingEffectList to be built by LoadIngredient.
            stepActionList = new List<StepActionDelegate>();
            stepActionList.Add(LoadIngredient);
            stepActionList.Add(MainProcedure);
            yield return StartCoroutine(base.StartStepProcedure(start, end, callBack));
        }

        public override void SwitchCamera()
        {
            mainCameraController.MoveToPuddingFanCamera(0.5f);
        }

        protected override void Reset()
        {
            base.Reset();
            blowingEffect.Stop();
            // Destroys the pudding pieces that LoadIngredient moved here, so a rerun starts empty.
            ingredientParent.DestroyAllChildren();
        }


        private IEnumerator LoadIngredient()
        {
            Transform pudding = (BaseGameManager.CurrentGameManager as KitchenSceneGameManager).cookingProcessController.GetComponent<CookingController>().GetStepResultTransform();
            // Falls back to a test prefab when the cooking controller returns no result, so the
            // step can still run on its own.
            if (pudding == null)
            {
                pudding = CommonFunctions.InstantiateResourceAtDefaultPosition("KitchenScene/Test/PuddingParent");
            }
            pudding.SetParent(generalParent);
            pudding.localPosition = ingredientParent.localPosition;
            pudding.localEulerAngles = Vector3.zero;
            pudding.localScale = Vector3.one;

            individualBlowingEffectList = new List<ParticleSystem>();
            // Each pass moves child 0 out of pudding, so the loop ends once every piece has been
            // moved; MainProcedure later finds the effect by the name set here.
            while (pudding.childCount > 0)
            {
                Transform steamEffectA = CommonFunctions.InstantiateResourceAtDefaultPosition("KitchenScene/FanStep/BuddingEffect");
                steamEffectA.name = "PuddingSteamEffect";
                steamEffectA.SetParent(pudding.GetChild(0));
                steamEffectA.localPosition = new Vector3(0, 0.056f, 0);
                steamEffectA.localEulerAngles = new Vector3(-90, 0, 0);

                pudding.GetChild(0).SetParent(ingredientParent);

                individualBlowingEffectList.Add(steamEffectA.GetComponent<ParticleSystem>());
            }

            yield return null;
        }

        private IEnumerator MainProcedure()
        {
            fanController.Init();
            yield return new WaitForSeconds(1.5f);//等电扇移动到位置上的延时
            ProgressBarController progressBarController = (BaseUICanvasController.CurrentCanvasController as KitchenSceneUICanvasController).progressPanelController.InitProgressBar(new Vector2(-451, -418));
            progressBarController.Display();
            progressBarController.SetPercentage(0);

            // The timer only grows while the fan is held; the step ends at 95% of maxTime, which
            // is 4.75 s of holding, and the bar is then forced to 1.
            float timer = 0;
            float maxTime = 5.0f;
            bool hasPlayedEffect = false;

            mainCameraController.SwitchPhysicsRaycaster(true);
            while (true)
            {
                if (fanController.isPushedDown)
                {
                    timer += Time.deltaTime;
                    progressBarController.SetPercentage(timer / maxTime);
                    // hasPlayedEffect makes the play/stop switch fire once per press and once per
                    // release rather than every frame.
                    if (hasPlayedEffect == false)
                    {
                        hasPlayedEffect = true;
                        blowingEffect.Play();

                        for (int i = 0; i < ingredientParent.childCount; i++)
                        {
                            Transform pudding = ingredientParent.GetChild(i);
                            pudding.transform.Find("PuddingSteamEffect").GetComponent<ParticleSystem>().Stop();
                        }
                    }
                }
                else if (hasPlayedEffect == true)
                {
                    hasPlayedEffect = false;
                    blowingEffect.Stop();

                    for (int i = 0; i < ingredientParent.childCount; i++)
                    {
                        Transform pudding = ingredientParent.GetChild(i);
                        pudding.transform.Find("PuddingSteamEffect").GetComponent<ParticleSystem>().Play();
                    }
                }

                if (timer >= maxTime * 0.95f)
                {
                    for (int i = 0; i < ingredientParent.childCount; i++)
                    {
                        Transform pudding = ingredientParent.GetChild(i);
                        pudding.transform.Find("PuddingSteamEffect").GetComponent<ParticleSystem>().Stop();
                    }
                    progressBarController.SetPercentage(1);
                    blowingEffect.Stop();
                    break;
                }

                yield return null;
            }
            progressBarController.Hide();

            // Waits until the player lets go of the fan before turning off the physics raycaster
            // and tearing down the effects.
            while (fanController.isPushedDown)
            {
                yield return null;
            }
            mainCameraController.SwitchPhysicsRaycaster(false);

            for (int i = 0; i < ingredientParent.childCount; i++)
            {
                Transform pudding = ingredientParent.GetChild(i);
                // The steam objects are deactivated rather than destroyed, so they stay as
                // children of each piece in the result.
                pudding.transform.Find("PuddingSteamEffect").gameObject.SetActive(false);
            }

            blowingEffect.Stop();

            // ResultParent copies IngredientParent's local position and rotation, so the pieces
            // keep their place when reparented.
            Transform resultParent = new GameObject("ResultParent").transform;
            resultParent.SetParent(ingredientParent.parent);
            resultParent.localPosition = ingredientParent.localPosition;
            resultParent.localEulerAngles = ingredientParent.localEulerAngles;
            resultParent.localScale = Vector3.one;
            while (ingredientParent.childCount > 0)
            {
                ingredientParent.GetChild(0).SetParent(resultParent);
            }
            cachedTransform = resultParent;
        }

        /// <summary>
        /// Called by FanController with false on press and true on release. It walks the list built
        /// in LoadIngredient, which holds the same particle systems that MainProcedure finds by
        /// name.
        /// </summary>
        public void SwitchIndividualBlowingEffects(bool state)
        {
            foreach (ParticleSystem particle in individualBlowingEffectList)
            {
                if (state)
                {
                    particle.Play();
                }
                else
                {
                    particle.Stop();
                }
            }
        }
    }
}
