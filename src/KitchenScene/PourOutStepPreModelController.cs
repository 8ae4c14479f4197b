/*
 * Moves a group of food items into the bowl for the pour-out step. The group is parented, placed
 * and shrunk, then each child is laid out on a fixed slot and its IPourOutModel is initialised
 * with the shared callback, target collider and its own drop point.
 */
using System;
using UnityEngine;

namespace KitchenScene
{
    public class PourOutStepPreModelController : MonoBehaviour
    {
        public Transform Bowl;

        public void Reset(Action OnDragEnd, Transform foodParent, Collider target, Transform targetIngredientP,
            Vector3[] dropPoint)
        {
            foodParent.SetParent(Bowl);
            foodParent.localPosition = new Vector3(0.000f, -0.003f, -0.043f);
            foodParent.localEulerAngles = Vector3.zero;
            foodParent.localScale = Vector3.one * 0.8f;
            var eggLocalPosition = new[]
            {
                new Vector3(0.175f, 0.028f, -0.111f),
                new Vector3(0.041f, 0.028f, -0.120f),
                new Vector3(-0.114f, 0.028f, -0.111f),
                new Vector3(0.109f, 0.028f, -0.047f),
                new Vector3(-0.035f, 0.028f, -0.054f),
                new Vector3(-0.174f, 0.028f, -0.053f)
            };
            // Child i takes slot i, so foodParent may have at most six children, and dropPoint
            // needs at least childCount entries because the next loop indexes it the same way.
            for (var i = 0; i < foodParent.childCount; i++)
            {
                foodParent.GetChild(i).localScale = Vector3.one * 0.6f;
                foodParent.GetChild(i).localPosition = eggLocalPosition[i];
            }

            for (var i = 0; i < foodParent.childCount; i++)
            {
                foodParent.GetChild(i).GetComponent<IPourOutModel>().InitPourOutModel(OnDragEnd, target,
                    dropPoint[i], targetIngredientP);
            }
        }
    }
}
