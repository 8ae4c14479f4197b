/*
 * Builds the action list for the stir step of the dessert named in
 * GlobalGameState.currentDessertType. Each generator creates a fresh CookingStepData and appends
 * CookingStepActionData entries in sequence. Each entry is named by an action string and can carry
 * settings passed as a key array and a value array. The three recipes share most entries: cookie
 * is the egg tart list without BreakEgg, and cake adds a second condiment and a different
 * ingredient voice. All three end with the same Stir action.
 */
using DG.Tweening;
using UnityEngine;

namespace KitchenScene
{
    public class StirStepDataGenerator
    {

        public static CookingStepData GenerateStirStepData()
        {

            // Only Cookie, EggTart and Cake have their own data, and Cake is served by
            // GenerateMouseCakeStirStepData.
            switch (GlobalGameState.currentDessertType)
            {
                case DessertType.Cookie:
                    return GenerateCookieStirStepData();
                case DessertType.EggTart:
                    return GenerateEggTartStirStepData();
                case DessertType.Cake:
                    return GenerateMouseCakeStirStepData();
                // Any other dessert type is logged and still gets the egg tart data, so every path
                // returns a new, non-null object.
                default:
                    DebugLogger.Log("CurrentDessert doesn't require a stir step: " + GlobalGameState.currentDessertType);
                    return GenerateEggTartStirStepData();
            }
        }

        /// <summary>
        /// Six actions in order: BreakEgg with filter set, FilterPowder with no settings, a
        /// NiuNaiCondiment with voice and result, the DanHuang ingredient, SugarCondiment without a
        /// result entry, then Stir.
        /// </summary>
        private static CookingStepData GenerateEggTartStirStepData()
        {
            CookingStepData cookingStepData = new CookingStepData();

            // Every setting is a string, so the flag is passed as "true" rather than a bool.
            CookingStepActionData cookingStepAction = new CookingStepActionData("BreakEgg");
            cookingStepAction.AddData(
                new[] {"filter"},
                new[] {"true"});
            cookingStepData.AddStep(cookingStepAction);

            CookingStepActionData cookingStepActionThree = new CookingStepActionData("FilterPowder");
            cookingStepData.AddStep(cookingStepActionThree);

            CookingStepActionData cookingStepActionFour = new CookingStepActionData("Condiments");
            // Values follow the key order: condiment0 takes NiuNaiCondiment, condiment0_voice
            // takes v02012, and condiment0_result takes the pipe-separated result string, whose
            // third field is empty.
            cookingStepActionFour.AddData(
                new[]
                {
                    "condiment0",
                    "condiment0_voice",
                    "condiment0_result"
                }
                , new[]
                {
                    "NiuNaiCondiment",
                    "v02012",
                    "Result_NiuNai|0,-0.077,0 0,-0.039,0||0.02,0.02,0.02 0.03,0.03,0.03"
                });
            cookingStepData.AddStep(cookingStepActionFour);

            CookingStepActionData cookingStepActionFive = new CookingStepActionData("OtherIngredient");
            cookingStepActionFive.AddData(
                new[]
                {
                    "ingredient0",
                    "ingredient0_voice",
                }
                , new[]
                {
                    "DanHuang",
                    "v02016",
                });
            cookingStepData.AddStep(cookingStepActionFive);

            // The same condiment0 keys are reused because they belong to this separate action.
            // Unlike the NiuNai entry, this one has no condiment0_result key.
            CookingStepActionData cookingStepActionSix = new CookingStepActionData("Condiments");
            cookingStepActionSix.AddData(
                new[]
                {
                    "condiment0",
                    "condiment0_voice"
                }, new[]
                {
                    "SugarCondiment",
                    "v02014"
                });
            cookingStepData.AddStep(cookingStepActionSix);

            // The Stir settings are strings for the consumer to parse: duration "5", a result with
            // four pipe-separated fields, two comma-separated triples split by a pipe for
            // colorTween, and two values split by a pipe for alphaTween.
            CookingStepActionData cookingStepActionSeven = new CookingStepActionData("Stir");
            cookingStepActionSeven.AddData(
                new[]
                {
                    "duration",
                    "result",
                    "colorTween",
                    "alphaTween"
                },
                new[]
                {
                    "5",
                    "Result_DanTa|0,-0.039,0 0,-0.006,0|0,0,0 0,720,0|0.03,0.03,0.03 0.03,0.03,0.03",
                    "255,254,219|255,253,176",
                    "0.87|1"
                });
            cookingStepData.AddStep(cookingStepActionSeven);

            return cookingStepData;
        }

        /// <summary>
        /// This is the egg tart sequence plus a YouGuanCondiment action right after the NiuNai one.
        /// The DanHuang ingredient also uses voice v02015 instead of v02016.
        /// </summary>
        private static CookingStepData GenerateMouseCakeStirStepData()
        {
            CookingStepData cookingStepData = new CookingStepData();

            CookingStepActionData cookingStepAction = new CookingStepActionData("BreakEgg");
            cookingStepAction.AddData(
                new[] { "filter" },
                new[] { "true" });
            cookingStepData.AddStep(cookingStepAction);

            CookingStepActionData cookingStepActionThree = new CookingStepActionData("FilterPowder");
            cookingStepData.AddStep(cookingStepActionThree);

            CookingStepActionData cookingStepActionFour = new CookingStepActionData("Condiments");
            // Here the result key comes before the voice key, and the values follow that same
            // order. Reordering one array without the other would pair the settings wrongly.
            cookingStepActionFour.AddData(
                new[]
                {"condiment0",
                "condiment0_result",
                    "condiment0_voice"
                }
                , new[]
                {
                        "NiuNaiCondiment",
                    "Result_NiuNai|0,-0.077,0 0,-0.039,0||0.02,0.02,0.02 0.03,0.03,0.03",
                    "v02012",

                });
            cookingStepData.AddStep(cookingStepActionFour);

            // This second Condiments action repeats the condiment0 keys, which is possible because
            // each action object holds its own settings.
            CookingStepActionData cookingStepActionFourB = new CookingStepActionData("Condiments");
            cookingStepActionFourB.AddData(
                new[]
                {"condiment0",
                    "condiment0_result",
                    "condiment0_voice"

                }
                , new[]
                {
                    "YouGuanCondiment",
                    "Result_YouGuan|0,-0.039,0 0,-0.032,0||0.02,0.02,0.02 0.03,0.03,0.03",
                    "v02017"
                });
            cookingStepData.AddStep(cookingStepActionFourB);

            CookingStepActionData cookingStepActionFive = new CookingStepActionData("OtherIngredient");
            cookingStepActionFive.AddData(
                new[]
                {
                    "ingredient0",
                    "ingredient0_voice",
                }
                , new[]
                {
                    "DanHuang",
                    "v02015",
                });
            cookingStepData.AddStep(cookingStepActionFive);

            CookingStepActionData cookingStepActionSix = new CookingStepActionData("Condiments");
            cookingStepActionSix.AddData(
                new[]
                {
                    "condiment0",
                    "condiment0_voice"
                }, new[]
                {
                    "SugarCondiment",
                    "v02014"
                });
            cookingStepData.AddStep(cookingStepActionSix);

            // These settings are identical to the egg tart Stir action, including the result
            // string and both tween strings.
            CookingStepActionData cookingStepActionSeven = new CookingStepActionData("Stir");
            cookingStepActionSeven.AddData(
                new[]
                {
                    "duration",
                    "result",
                    "colorTween",
                    "alphaTween"
                },
                new[]
                {
                    "5",
                    "Result_DanTa|0,-0.039,0 0,-0.006,0|0,0,0 0,720,0|0.03,0.03,0.03 0.03,0.03,0.03",
                    "255,254,219|255,253,176",
                    "0.87|1"
                });
            cookingStepData.AddStep(cookingStepActionSeven);

            return cookingStepData;
        }

        /// <summary>
        /// This is the egg tart sequence without BreakEgg, so it starts at FilterPowder. The
        /// remaining five actions and their values match the egg tart data exactly.
        /// </summary>
        private static CookingStepData GenerateCookieStirStepData()
        {
            CookingStepData cookingStepData = new CookingStepData();

            CookingStepActionData cookingStepActionThree = new CookingStepActionData("FilterPowder");
            cookingStepData.AddStep(cookingStepActionThree);

            CookingStepActionData cookingStepActionFour = new CookingStepActionData("Condiments");
            cookingStepActionFour.AddData(
                new[]
                {
                    "condiment0",
                    "condiment0_voice",
                    "condiment0_result"
                }
                , new[]
                {
                    "NiuNaiCondiment",
                    "v02012",
                    "Result_NiuNai|0,-0.077,0 0,-0.039,0||0.02,0.02,0.02 0.03,0.03,0.03"
                });
            cookingStepData.AddStep(cookingStepActionFour);

            CookingStepActionData cookingStepActionFive = new CookingStepActionData("OtherIngredient");
            cookingStepActionFive.AddData(
                new[]
                {
                    "ingredient0",
                    "ingredient0_voice",
                }
                , new[]
                {
                    "DanHuang",
                    "v02016",
                });
            cookingStepData.AddStep(cookingStepActionFive);

            CookingStepActionData cookingStepActionSix = new CookingStepActionData("Condiments");
            cookingStepActionSix.AddData(
                new[]
                {
                    "condiment0",
                    "condiment0_voice"
                }, new[]
                {
                    "SugarCondiment",
                    "v02014"
                });
            cookingStepData.AddStep(cookingStepActionSix);

            // Each generator holds its own copy of these literals, so changing them here affects
            // only the cookie branch.
            CookingStepActionData cookingStepActionSeven = new CookingStepActionData("Stir");
            cookingStepActionSeven.AddData(
                new[]
                {
                    "duration",
                    "result",
                    "colorTween",
                    "alphaTween"
                },
                new[]
                {
                    "5",
                    "Result_DanTa|0,-0.039,0 0,-0.006,0|0,0,0 0,720,0|0.03,0.03,0.03 0.03,0.03,0.03",
                    "255,254,219|255,253,176",
                    "0.87|1"
                });
            cookingStepData.AddStep(cookingStepActionSeven);

            return cookingStepData;
        }
    }
}
