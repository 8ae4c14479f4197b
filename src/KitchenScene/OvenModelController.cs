/*
 * Animates an oven model that takes food in on a dish, bakes it for a set time behind a
 * press-and-release switch, and opens and closes its door. ResetAndDisplayFood has to run first,
 * because it caches the dish tweens and the camera controller, moves the food onto the dish, and
 * collects the food's baking tweeners. ResetBaking then hooks up the switch and hands those
 * tweeners back to the caller. Releasing the switch starts a temperature-tab tween lasting
 * bakingTime. When it completes, isBakingOver is set, the effects stop and the camera pulls back.
 * PutOutDish and PutInDish replay the cached dish tweens in reverse or forward.
 */
using UnityEngine;
using DG.Tweening;
using LDFW.Tweener;
using System.Collections.Generic;

namespace KitchenScene
{
    public class OvenModelController : MonoBehaviour
    {
        public Transform Door;
        public Transform Dish;
        public Transform TemperatureTab;
        public Transform BtnObj;
        public ParticleSystem RunEffect;
        public ParticleSystem OpenEffect;
        public ParticleSystem CloseEffect;
        public ParticleSystem SwitchEffect;

        private Vector3 dishTargetPos;
        private Vector3 dishStartPos;

        private LDFWTweenRotation dishRotation;
        private LDFWTweenPosition dishPosition;
        private LDFWTweenBase btnTweenPosition;

        private Vector3 btnStartPos;
        private Vector3 btnEndPos;


        private List<LDFWTweenBase> bakingTweeners;

        private float bakingTime;

        public bool isBaking;
        public bool isBakingOver;

        public List<Vector3> FoodPos;

        private KitchenSceneMainCameraController mainCameraController;

        private void Awake()
        {
            // The dish's authored local position is captured before the dish is hidden, and
            // PutInDish later tweens back to it.
            dishTargetPos = Dish.localPosition;
            Dish.gameObject.SetActive(false);
            btnTweenPosition = BtnObj.GetComponent<LDFWTweenPosition>();

            // The button tween's authored from and to values are kept as the rest and pressed
            // positions, because the press handlers overwrite fromValue and toValue on every
            // press.
            btnStartPos = btnTweenPosition.fromValue;
            btnEndPos = btnTweenPosition.toValue;
        }

        public Transform GetFoodResultParent()
        {
            return Dish.GetChild(0);
        }

        public void ResetAndDisplayFood(Transform foodParent, Vector3 foodScale, float bakingTime)
        {
            mainCameraController = BaseCameraController.currentCameraController as KitchenSceneMainCameraController;
            this.bakingTime = bakingTime;
            dishPosition = Dish.GetComponent<LDFWTweenPosition>();
            dishRotation = Dish.GetComponent<LDFWTweenRotation>();
            Dish.localPosition = dishPosition.fromValue;
            Dish.localEulerAngles = dishRotation.fromValue;
            Dish.gameObject.SetActive(true);
            // A single child is treated as one IBakingModel at a fixed offset with no rotation.
            // Otherwise child i goes to FoodPos[i], so FoodPos needs at least as many entries as
            // there are children; three children use FoodPos[0] to FoodPos[2].
            if (foodParent.childCount == 1)
            {
                var food = foodParent.GetChild(0);
                food.localPosition = new Vector3(0.012f, 0.029f, -0.051f);
                food.localEulerAngles = Vector3.zero;
                food.localScale = foodScale;
                bakingTweeners = foodParent.GetChild(0).GetComponent<IBakingModel>().InitBakingTweener(bakingTime);
            }
            else
            {
                bakingTweeners = new List<LDFWTweenBase>();

                for (int i = 0; i < foodParent.childCount; i++)
                {
                    Transform food = foodParent.GetChild(i);
                    food.localPosition = FoodPos[i];
                    food.localScale = foodScale;
                    // Each model's tweeners are merged into one list, so the caller can drive the
                    // whole tray together.
                    var temp = food.GetComponent<IBakingModels>().InitBakingTweener(bakingTime, false);
                    foreach (var item in temp) 
                    {
                        bakingTweeners.Add(item);
                    }
                }
            } 
            // The food group is reparented only after each item is placed, so it then rides along
            // with the dish tweens.
            foodParent.SetParent(Dish);
            foodParent.localPosition = Vector3.zero;
            foodParent.localEulerAngles = Vector3.zero;

            // The end value of the slide-in tween is stored so PutOutDish can reverse from where
            // the dish came to rest.
            dishStartPos = dishPosition.toValue;
            dishPosition.Play();
        }

        public List<LDFWTweenBase> ResetBaking(float bakingTime)
        {

            // The tweeners returned here are the ones ResetAndDisplayFood collected. Both flags
            // are cleared so the next release can start a new bake.
            EventTriggerListener listener = EventTriggerListener.Get(BtnObj.gameObject);
            listener.onDown = OnUserDown;
            listener.onUp = OnUserUp;
            this.bakingTime = bakingTime;
            isBakingOver = false;
            isBaking = false;
            return bakingTweeners;
        }

        private void OnUserDown(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // Once baking is over, presses do nothing, with no effect, movement or sound.
            if (isBakingOver)
            {
                return;
            }

            if (!SwitchEffect.isPlaying)
            {
                SwitchEffect.Play();
            }
            // The tween starts from the button's current position, so a press during a release
            // animation continues without a jump.
            btnTweenPosition.fromValue = BtnObj.localPosition;
            btnTweenPosition.toValue = btnEndPos;
            btnTweenPosition.Play();

            BakingCommon.Singleton<SoundManager>.Instance.PlaySound("03027_1", 0.0f, true, false, false);
        }

        private void OnUserUp(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // PlayReverse moves the button from where it is now back to its rest position.
            btnTweenPosition.fromValue = btnStartPos;
            btnTweenPosition.toValue = BtnObj.localPosition;
            btnTweenPosition.PlayReverse();
            BakingCommon.Singleton<SoundManager>.Instance.PlaySound("03027_2", 0.0f, true, false, false);

            // Only the first release of a bake starts the timer. Later releases just animate the
            // button and play the sound.
            if (isBaking)
            {
                return;
            }

            // The tab rises to local y 0.167 over bakingTime seconds; with bakingTime 10,
            // SetBakingOver runs after 10 seconds.
            TemperatureTab.DOLocalMoveY(0.167f, bakingTime).OnComplete(SetBakingOver);
            isBaking = true;
            RunEffect.Play();
            //MoveToOvenZoomInCamera 
            mainCameraController.MoveToOvenZoomInCamera(0.5f);
        }

        private void SetBakingOver()
        {
            isBakingOver = true;
            SwitchEffect.Stop();
            RunEffect.Stop();
            //MoveToOvenCamera
            mainCameraController.MoveToOvenCamera(0.5f);
        }

        /// <summary>
        /// The dish tweens cached by ResetAndDisplayFood are reused here. The duration is returned
        /// so the caller can wait for the dish to finish leaving.
        /// </summary>
        public float PutOutDish()
        {
            dishPosition.fromValue = dishStartPos;
            dishRotation.PlayReverse();
            dishPosition.PlayReverse();

            BakingCommon.Singleton<SoundManager>.Instance.PlaySound("03025", 0.0f, true, false, false);
            return dishPosition.duration;
        }

        public void PutInDish()
        {
            // The tween starts from wherever the dish currently is, so it works after a partial or
            // complete PutOutDish.
            dishPosition.fromValue = Dish.localPosition;
            dishPosition.toValue = dishTargetPos;
            dishPosition.Play();

            dishRotation.Play();

            BakingCommon.Singleton<SoundManager>.Instance.PlaySound("03025", 0.0f, true, false, false);
        }

        public void OpenDoor()
        {
            // The open effect plays only when the door opens after a finished bake.
            if (isBakingOver)
            {
                OpenEffect.Play();
            }
            // The door swings to 86 degrees about X over one second with a bounce, and OnOpenDoor
            // runs when it settles.
            Door.DOLocalRotateQuaternion(Quaternion.Euler(new Vector3(86, 0, 0)), 1.0f).SetEase(Ease.OutBounce).OnComplete(OnOpenDoor);
            
        }

        public void CloseDoor()
        {
            Door.DOLocalRotateQuaternion(Quaternion.identity, 0.7f).SetEase(Ease.InCirc).OnComplete(OnCloseDoor);
        }

        private void OnCloseDoor()
        {
            CloseEffect.Play();
        }

        private void OnOpenDoor()
        {
            if (isBakingOver && SwitchEffect.isPlaying)
            {
                SwitchEffect.Pause();
            }
        }
    }
}
