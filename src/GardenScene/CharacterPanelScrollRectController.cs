/*
 * Lays out a row of character cards along a path through four child bounds (lower left, left,
 * right, lower right) and scrolls them with horizontal drags. GenerateScrollContentCurves turns
 * the path into two curves that map a 0–1 path percentage to an anchored x and y. Each card holds
 * a target percentage, and GetTargetPositionBasedOnPercentage turns it into a position. Dragging
 * shifts firstCharacterPathPercentage, and ReorderCharacterList then spaces every visible card
 * from it; releasing calls FitCharacterListIntoGrid to snap up to five cards evenly across the
 * middle segment. Reset must run first, because the segment lengths and curves it builds are read
 * by every other method.
 */
using System.Collections.Generic;
using BakingCommon;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GardenScene
{
    public class CharacterPanelScrollRectController : Singleton<CharacterPanelScrollRectController>
    {
        /// <summary>
        /// Visible cards in path order: ReorderCharacterList places index i exactly i sections
        /// after the first card.
        /// </summary>
        public List<CharacterUIControllerV2> characterUIControllerList;
        /// <summary>
        /// Cards dropped into the scene; OnCharacterBackToUI returns them from the front of this
        /// list, so they come back in the order they left.
        /// </summary>
        public List<CharacterUIControllerV2> hiddenCharacterUIControllerList;
        /// <summary>
        /// Rebuilt by GenerateScrollContentCurves; both curves take a path percentage and return
        /// one anchored coordinate.
        /// </summary>
        public AnimationCurve scrollContentXCurve;
        public AnimationCurve scrollContentYCurve;
        /// <summary>
        /// While false, the drag handlers, ReorderCharacterList and
        /// GetTargetPositionBasedOnPercentage do nothing, and the latter returns zero.
        /// </summary>
        public bool canDrag;

        /// <summary>
        /// Segment lengths in anchored units: lower-left to left, left to right, right to
        /// lower-right.
        /// </summary>
        private float path0Distance;
        private float path1Distance;
        private float path2Distance;
        private float totalPathDistance;
        private float path0Percentage;
        private float path1Percentage;
        private float path2Percentage;
        /// <summary>
        /// Number of cards spread over the middle segment when the row snaps.
        /// </summary>
        private int targetCenterCharacterCount = 5;
        /// <summary>
        /// Spacing between neighbouring cards in anchored units; GenerateScrollContentCurves
        /// replaces the 200 with path1Distance / targetCenterCharacterCount.
        /// </summary>
        private float characterUISectionDistance = 200f;
        private float characterUISectionPercentage;
        /// <summary>
        /// Path percentage of the first visible card; the rest follow it at fixed spacing.
        /// </summary>
        private float firstCharacterPathPercentage;
        private float firstCharacterPathPercentageLowerBound;
        private float firstCharacterPathPercentageUpperBound;

        /// <summary>
        /// Curve generation has to come before the snap, because FitCharacterListIntoGrid reads the
        /// segment percentages it sets.
        /// </summary>
        public void Reset()
        {
            GetComponent<BaseInputDetector>().InitActions(null, null, OnBeginDrag, OnEndDrag, OnDrag, null);
            GenerateScrollContentCurves();
            canDrag = true;
            foreach (CharacterUIControllerV2 character in characterUIControllerList)
            {
                character.Reset();
            }
            FitCharacterListIntoGrid();
        }

        public void GenerateScrollContentCurves()
        {
            scrollContentXCurve = new AnimationCurve();
            scrollContentYCurve = new AnimationCurve();

            // All four bound children must exist: Find returns null for a missing one, and the
            // distance lines below would then throw.
            RectTransform lowerLeftBound = transform.Find("LowerLeftBound") as RectTransform;
            RectTransform leftBound = transform.Find("LeftBound") as RectTransform;
            RectTransform rightBound = transform.Find("RightBound") as RectTransform;
            RectTransform lowerRightBound = transform.Find("LowerRightBound") as RectTransform;

            path0Distance = (lowerLeftBound.anchoredPosition - leftBound.anchoredPosition).magnitude;
            path1Distance = (leftBound.anchoredPosition - rightBound.anchoredPosition).magnitude;
            path2Distance = (rightBound.anchoredPosition - lowerRightBound.anchoredPosition).magnitude;
            totalPathDistance = path0Distance + path1Distance + path2Distance;

            // The outer shares are inflated by 1 percent and the middle takes the remainder.
            // Example: segments of 100, 500 and 100 give outer shares of about 0.1443 each and a
            // middle share of 0.7114, against a true 0.7143.
            path0Percentage = path0Distance / totalPathDistance * 1.01f;
            path2Percentage = path2Distance / totalPathDistance * 1.01f;
            path1Percentage = 1f - path0Percentage - path2Percentage;
            firstCharacterPathPercentage = path0Percentage;

            // In the example, five center cards are 100 units apart, which is about 0.1423 of the
            // whole path.
            characterUISectionDistance = path1Distance / targetCenterCharacterCount;
            characterUISectionPercentage = path1Percentage / targetCenterCharacterCount;

            scrollContentXCurve = new AnimationCurve();
            // The keys sit at the uninflated segment boundaries, so the curves reach each corner
            // exactly there. X is steep leaving the left key and entering the right key; Y is
            // steep entering the left key and leaving the right key.
            scrollContentXCurve.AddKey(new Keyframe(0f, lowerLeftBound.anchoredPosition.x, 0f, 0f));
            scrollContentXCurve.AddKey(new Keyframe(path0Distance / totalPathDistance, leftBound.anchoredPosition.x, 0f, 2000f));
            scrollContentXCurve.AddKey(new Keyframe((path0Distance + path1Distance) / totalPathDistance, rightBound.anchoredPosition.x, 2000f, 0f));
            scrollContentXCurve.AddKey(new Keyframe(1f, lowerRightBound.anchoredPosition.x, 0f, 0f));

            scrollContentYCurve = new AnimationCurve();
            scrollContentYCurve.AddKey(new Keyframe(0f, lowerLeftBound.anchoredPosition.y, 0f, 0f));
            scrollContentYCurve.AddKey(new Keyframe(path0Distance / totalPathDistance, leftBound.anchoredPosition.y, 3000f, 0f));
            scrollContentYCurve.AddKey(new Keyframe((path0Distance + path1Distance) / totalPathDistance, rightBound.anchoredPosition.y, 0f, -3000f));
            scrollContentYCurve.AddKey(new Keyframe(1f, lowerRightBound.anchoredPosition.y, 0f, 0f));
        }

        public void ReorderCharacterList()
        {
            if (canDrag)
            {
                int count = characterUIControllerList.Count;
                float sectionPercentage = characterUISectionDistance / totalPathDistance;
                float lowerBound = CalculateFirstCharacterPathPercentageLowerBound();
                float upperBound = CalculateFirstCharacterPathPercentageUpperBound();
                // Example with 7 cards on the 100/500/100 path: lower bound (600 − 600)/700 = 0
                // puts the last card at 0 + 6 × 0.1429 ≈ 0.857, exactly the right corner; upper
                // bound 1.5 × 100/700 ≈ 0.214.
                firstCharacterPathPercentage = Mathf.Clamp(firstCharacterPathPercentage, lowerBound, upperBound);

                float targetPercentage = 0f;
                // With exactly four cards the clamped drag position is discarded. The spacing
                // becomes a fixed 180 units and the first card is pinned at 1.3 times the left
                // segment's share, so four cards do not scroll.
                if (characterUIControllerList.Count == 4)
                {
                    sectionPercentage = 180f / totalPathDistance;
                    firstCharacterPathPercentage = path0Distance / totalPathDistance * 1.3f;
                }

                for (int i = 0; i < count; i++)
                {
                    targetPercentage = firstCharacterPathPercentage + sectionPercentage * i;
                    characterUIControllerList[i].SetTargetPercentage(targetPercentage);
                }
            }
        }

        /// <summary>
        /// Sorts cards by target into before, on and after the middle segment. It tops the middle
        /// group up from the nearest outer cards, parks the leftovers at 0 or 1, and spreads the
        /// middle group from corner to corner. It runs even when canDrag is false.
        /// </summary>
        public void FitCharacterListIntoGrid()
        {
            float centerCount = targetCenterCharacterCount;
            int count = characterUIControllerList.Count;
            List<CharacterUIControllerV2> leftList = new List<CharacterUIControllerV2>();
            List<CharacterUIControllerV2> rightList = new List<CharacterUIControllerV2>();
            List<CharacterUIControllerV2> centerList = new List<CharacterUIControllerV2>();

            for (int i = 0; i < count; i++)
            {
                float percentage = characterUIControllerList[i].GetTargetPercentage();
                if (percentage < path0Percentage)
                {
                    leftList.Add(characterUIControllerList[i]);
                }
                else if (percentage > path0Percentage + path1Percentage)
                {
                    rightList.Add(characterUIControllerList[i]);
                }
                else
                {
                    centerList.Add(characterUIControllerList[i]);
                }
            }

            // Taking the last left card and inserting it at the front keeps the center group in
            // path order, and right cards are taken from the front. When both outer groups are
            // empty, the grid shrinks to the cards that exist.
            while (centerList.Count < centerCount)
            {
                if (leftList.Count > 0)
                {
                    centerList.Insert(0, leftList[leftList.Count - 1]);
                    leftList.RemoveAt(leftList.Count - 1);
                }
                else if (rightList.Count > 0)
                {
                    centerList.Add(rightList[0]);
                    rightList.RemoveAt(0);
                }
                else
                {
                    centerCount = centerList.Count;
                    break;
                }
            }

            // Example: five center cards and a middle share of 0.7114 give a step of about 0.1779,
            // so they land at 0.1443 through 0.8557. A single card gets step 0 and sits on the
            // left corner.
            float step = centerCount > 1f ? path1Percentage / (centerCount - 1f) : 0f;
            foreach (CharacterUIControllerV2 character in leftList)
            {
                character.SetTargetPercentage(0f);
            }
            foreach (CharacterUIControllerV2 character in rightList)
            {
                character.SetTargetPercentage(1f);
            }
            // Only the first centerCount entries are placed; if more than five cards already sat
            // on the middle segment, the rest keep their targets.
            for (int i = 0; i < centerCount; i++)
            {
                centerList[i].SetTargetPercentage(path0Percentage + i * step);
            }
            // The next drag goes on from the snapped row: its first center character stays put.
            firstCharacterPathPercentage = path0Percentage - leftList.Count * characterUISectionDistance / totalPathDistance;
        }

        /// <summary>
        /// Parked cards at 0 and 1 are drawn just inside the end bounds because of this clamp.
        /// </summary>
        public Vector2 GetTargetPositionBasedOnPercentage(float percentage)
        {
            if (canDrag)
            {
                percentage = Mathf.Clamp(percentage, 0.001f, 0.999f);
                float x = scrollContentXCurve.Evaluate(percentage);
                float y = scrollContentYCurve.Evaluate(percentage);
                return new Vector2(x, y);
            }
            return Vector2.zero;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (canDrag)
            {
                FitCharacterListIntoGrid();
            }
        }

        /// <summary>
        /// The first card moves by delta.x / path1Distance of the whole path: a delta of 50 on a
        /// 500-unit middle segment shifts it by 0.1.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            if (canDrag)
            {
                firstCharacterPathPercentage = firstCharacterPathPercentage + eventData.delta.x / path1Distance;
                ReorderCharacterList();
            }
        }

        /// <summary>
        /// Moves a random card to the end count times. Integer Random.Range excludes its upper
        /// bound, so any index from 0 to count − 1 can be picked, including a card already moved.
        /// </summary>
        public void RandomizeCharacters()
        {
            int count = characterUIControllerList.Count;
            for (int i = 0; i < count; i++)
            {
                int index = Random.Range(0, count);
                CharacterUIControllerV2 character = characterUIControllerList[index];
                characterUIControllerList.RemoveAt(index);
                characterUIControllerList.Add(character);
            }
        }

        public void OnCharacterDroppedToScene(CharacterUIControllerV2 character)
        {
            characterUIControllerList.Remove(character);
            hiddenCharacterUIControllerList.Add(character);
            // The remaining cards close the gap only if canDrag is true.
            ReorderCharacterList();
        }

        public void OnCharacterBackToUI()
        {
            if (hiddenCharacterUIControllerList.Count > 0)
            {
                characterUIControllerList.Add(hiddenCharacterUIControllerList[0]);
                hiddenCharacterUIControllerList.RemoveAt(0);
                ReorderCharacterList();
            }
        }

        private float CalculateFirstCharacterPathPercentageLowerBound()
        {
            // More cards push this lower, possibly below zero; with 9 cards on the example path it
            // is −200/700.
            return (path0Distance + path1Distance - characterUISectionDistance * (characterUIControllerList.Count - 1)) / totalPathDistance;
        }

        private float CalculateFirstCharacterPathPercentageUpperBound()
        {
            // Lets the first card travel past the left corner by half the left segment's share.
            return path0Distance / totalPathDistance * 1.5f;
        }
    }
}
