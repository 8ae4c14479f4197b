/*
 * Controls the frying prop box. It slides the box in and out of view with a position tweener,
 * keeps finished food under ResultParent for later reuse, and forwards food-slot queries to the
 * dish's FryDishController. Awake fetches the tweener and the dish controller and places the box
 * at the tween's start, so every later call depends on Awake having run.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace KitchenScene
{
    public class FryPropsController : MonoBehaviour
    {
        public Transform Dish;
        public Transform ResultParent;

        private LDFW.Tweener.LDFWTweenPosition tweenerPosition;
        private FryDishController dishController;


        void Awake()
        {
            tweenerPosition = GetComponent<LDFW.Tweener.LDFWTweenPosition>();
            dishController = Dish.GetComponent<FryDishController>();
            ResetBoxPosition();
        }

        public void ResetBoxPosition()
        {
            // Jumps to the tween's starting value without animating.
            transform.localPosition = tweenerPosition.fromValue;
        }

        #region 保存结果以便返回厨房用

        public void SaveResult(Transform trans)
        {
            // Made kinematic before reparenting, so the saved food stops responding to physics.
            if (trans.GetComponent<Rigidbody>() != null)
            {
                trans.GetComponent<Rigidbody>().isKinematic = true;
            }

            trans.SetParent(ResultParent);
        }

        public void HideResultChilds()
        {
            for (int i = 0; i < ResultParent.childCount; i++)
            {
                ResultParent.GetChild(i).gameObject.SetActive(false);
            }
        }

        public Transform GetResltParent()
        {
            // Each child is reactivated and its Rigidbody and Collider are destroyed. Destroy
            // takes effect at the end of the frame, so the components are still present right
            // after this returns.
            for (int i = 0; i < ResultParent.childCount; i++)
            {
                GameObject obj = ResultParent.GetChild(i).gameObject;
                obj.SetActive(true);
                Destroy(obj.GetComponent<Rigidbody>());
                Destroy(obj.GetComponent<Collider>());
            }

            return ResultParent;
        }

        #endregion

        #region 动画

        public float MoveInView(bool isMoveIn = true)
        {
            SoundManager.Instance.PlaySound("03006", 0f, true, false, false);
            if (isMoveIn)
            {
                tweenerPosition.Play();
            }
            else
            {
                tweenerPosition.PlayReverse();
            }

            // Returns the tween duration so callers can wait for the slide to finish; the sound
            // plays in both directions.
            return tweenerPosition.duration;
        }

        #endregion

        #region 同盘子控制器的操作

        public Vector3[] GetFoodTargetPosition(int number)
        {
            return dishController.GetFoodBackPosition(number);
        }

        #endregion
    }
}
