/*
 * Declares contracts for kitchen objects. Baking steps return lists of LDFW tweens for a given
 * duration. Condiments can be dragged and raise a completion event, pastry molds have a fill level
 * that is set and read as a float, and pour-out models are wired to a drop target.
 */
using System;
using System.Collections.Generic;
using LDFW.Tweener;
using UnityEngine;

namespace KitchenScene
{
    public interface IBakingEnd
    {
        void BakingCleanup();
    }

    public interface IBakingModel
    {
        List<LDFWTweenBase> InitBakingTweener(float durationTime);
    }

    public interface IBakingModels
    {
        List<LDFWTweenBase> InitBakingTweener(float durationTime, bool isBehindFirstLine);
    }

    public interface ICondiment
    {
        bool CanDrag { get; set; }

        event EventHandler OnComplete;
    }

    public interface IPastryMoldsPastry
    {
        void InitPastryMoldsReset(Transform result);
        void InitPastryModlesLevel(Transform mimicTarget);
        void SetPastryMoldsLevel(float percentage);
        float GetPastryMoldsLevel();
    }

    public interface IPourOutModel
    {
        /// <summary>
        /// The Action is called when dragging onto the target collider ends.
        /// </summary>
        void InitPourOutModel(Action onDragTargetEnd, Collider target, Vector3 dropPoint, Transform ingredientParent);
    }
}
