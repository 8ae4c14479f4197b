/*
 * Maps the current dessert type to the ordered list of mixer step names that the mixer step works
 * through. Donut, pizza and bread share the seven-step bread list, and cake gets the four-step
 * list. Any other dessert logs a message and falls back to the bread list. Each call builds a new
 * list, so callers may change it freely.
 */
using System.Collections.Generic;
using UnityEngine;
public class MixerStepDataGenerator
{
    public static List<string> GetMixerStepName()
    {
        switch (GlobalGameState.currentDessertType)
        {
            case DessertType.Donut:
            case DessertType.Pizza:
            case DessertType.Bread:
                return BreadMixerStepName();
            case DessertType.Cake:
                return MousseCakeMixerStepName();
            default:
                DebugLogger.Log("CurrentDessert doesn't require a stir step: " + GlobalGameState.currentDessertType);
                return BreadMixerStepName();
        }
    }

    static List<string> MousseCakeMixerStepName()
    {
        // Names come from MixerStep.ToString(), so renaming an enum member changes the strings
        // that callers match on.
        return new List<string>
        {
            MixerStep.Wait.ToString(),
            MixerStep.AddMilk.ToString(),
            MixerStep.AddSugar.ToString(),
            MixerStep.MixingToLiquid.ToString()
        };
    }

    static List<string> BreadMixerStepName()
    {
        return new List<string>
        {
            MixerStep.Wait.ToString(),
            MixerStep.AddButter.ToString(),
            MixerStep.BreakEgg.ToString(),
            MixerStep.AddSugar.ToString(),
            MixerStep.AddMilk.ToString(),
            MixerStep.AddFlour.ToString(),
            MixerStep.MixingToDough.ToString()
        };
    }
}
