/*
 * Builds a copy of the final dessert layout for the current dessert type. The slot template is the
 * child named after that type with "Result" appended. Each slot gets an instance of a child of
 * resultDessert, taken in turn. The slot's local pose is then copied onto it under a new root
 * placed at (0, 100, 0).
 */
using UnityEngine;

namespace KitchenScene
{
    public class KitchenSceneDessertPositionController : BakingCommon.Singleton<KitchenSceneDessertPositionController>
    {
        public Transform GenerateDessert(Transform resultDessert)
        {
            var dessertParent = this.transform.Find(GlobalGameState.currentDessertType.ToString() + "Result");

            var dessertCopyParent = new GameObject("ResultDessertParent").transform;
            dessertCopyParent.position = new Vector3(0f, 100f, 0f);
            var copyCount = dessertParent.childCount;
            var resourceDessertCount = resultDessert.childCount;
            var resourceDessertIndex = 0;
            for (var i = 0; i < copyCount; i++)
            {
                // Sources wrap around, so 5 slots and 2 sources use indices 0, 1, 0, 1, 0.
                if (resourceDessertIndex >= resourceDessertCount)
                {
                    resourceDessertIndex = 0;
                }

                var copyDessert = Instantiate(resultDessert.GetChild(resourceDessertIndex).gameObject).transform;
                var copyDessertParent = dessertParent.GetChild(i);

                copyDessert.SetParent(dessertCopyParent);
                // Local values are applied under the new root, so the layout keeps its shape
                // relative to (0, 100, 0) rather than to the template's position.
                copyDessert.localPosition = copyDessertParent.localPosition;
                copyDessert.localScale = copyDessertParent.localScale;
                copyDessert.localEulerAngles = copyDessertParent.localEulerAngles;

                resourceDessertIndex++;
            }

            return dessertCopyParent;
        }
    }
}
