/*
 * Builds hard-coded step data for the pastry molds stage, choosing a recipe by the current dessert
 * type. Each recipe is a CookingStepData of named actions added in order. Each action takes
 * parallel key and value string arrays, so every key must sit at the same index as its value.
 * Vectors are comma-separated strings, except the creaming target stats, which are
 * space-separated. Egg tart and cookie load pastry, fill the gun and mold six pieces. Cake loads
 * eight parts, creams them, fills the gun and molds them, then adds two data-less actions for
 * extra ingredients and ornaments.
 */
namespace KitchenScene
{
    /// <summary>
    /// 用于生成PastryMoldsStep的假数据的类
    /// </summary>
    public class PastryMoldsDataGenerator
    {
        public static CookingStepData GeneratePastryMoldsData()
        {
            DebugLogger.Log("GeneratePastryMoldsData: "  + GlobalGameState.currentDessertType);
            // Any dessert type other than the three listed falls back to the egg tart data.
            switch (GlobalGameState.currentDessertType)
            {
                case DessertType.EggTart:
                    return GenerateEggTartPastryMoldsDdata();
                case DessertType.Cookie:
                    return GenerateCookiePastryMoldsData();
                case DessertType.Cake:
                    return GenerateCakePastryMoldsData();
                default:
                    return GenerateEggTartPastryMoldsDdata();
            }
        }

        // 蛋挞倒入成品的具体位置
        private static CookingStepData GenerateEggTartPastryMoldsDdata()
        {
            CookingStepData data = new CookingStepData();

            // 预加载蛋挞底座材料
            CookingStepActionData action0 = new CookingStepActionData("LoadPastry");
            // Eleven keys match eleven values by index. The six positions pos0 to pos5 share a
            // height of 0.212 and line up with the pastryCount of 6 in the PastryMolds action.
            action0.AddData(new string[]
            {
                "ingredientResourceLocation",
                "ingredientPastryMoldsIngredientResult",
                "loadFromPreviousStep",
                "sameName",
                "localScale",
                "pos0",
                "pos1",
                "pos2",
                "pos3",
                "pos4",
                "pos5",
            },
            new string[]
            {
                "KitchenScene/Test/EggTartBase",
                "KitchenScene/Ingredients/EggTartPastryMoldsIngredient",
                "1",
                "1",
                "1,1,1",
                "0.01,0.212,0.162",
                "-0.132,0.212,0.091",
                "-0.138,0.212,-0.07",
                "0.002,0.212,-0.153",
                "0.143,0.212,-0.081",
                "0.142,0.212,0.077"
            }
            );
            data.AddStep(action0);

            CookingStepActionData action1 = new CookingStepActionData("PourIngredientIntoGun");
            // The color is given as four comma-separated numbers.
            action1.AddData(new string[] {"ingredientColor"}, new string[] {"255,253,186,255"});
            // AddData is called a second time on the same action to add one more key, alongside
            // the color.
            action1.AddData(new string[] {"filter"}, new string[] {"true"});
            data.AddStep(action1);

            CookingStepActionData action2 = new CookingStepActionData("PastryMolds");
            // Six pastries with one mold each. The gun position and rotation strings contain
            // spaces after their commas.
            action2.AddData(new string[]{
                "pastryCount",
                "pastryMoldCountPerPasty",
                "pastryMoldGunPosition",
                "pastryMoldGunRotation",
            },
            new string[]{
                "6",
                "1",
                "-0.128, 0.188, 0.158",
                "-38, 16, -58",
            }
            );
            data.AddStep(action2);

            return data;
        }

        // 饼干的倒入成品的具体位置
        private static CookingStepData GenerateCookiePastryMoldsData()
        {
            CookingStepData data = new CookingStepData();

            // 预加载模子材料，用于饼干类型，由ExtraIngredient生成
            CookingStepActionData action0 = new CookingStepActionData("LoadPastry");
            // Eighteen keys match eighteen values by index. There are seven positions, pos0 to
            // pos6, and ingredientCount is 7, while targetIngredientCount and the later
            // pastryCount are both 6. The ingredient's local position repeats pos0, with a scale
            // of 400 and a rotation of -90 about x.
            action0.AddData(new string[]
            {
                "ingredientResourceLocation",
                "sameName",
                "localScale",
                "localRotation",
                "targetIngredientCount",
                "pos0",
                "pos1",
                "pos2",
                "pos3",
                "pos4",
                "pos5",
                "pos6",
                "loadFromExtraIngredientPanel",
                "layoutElementHeight",
                "ingredientCount",
                "ingredientLocalPosition",
                "ingredientLocalScale",
                "ingredientLocalRotation"
            },
            new string[]
            {
                "KitchenScene/ExtraIngredientStep/Cookie/CookieMold",
                "0",
                "0.5,0.5,0.5",
                "0,170,0",
                "6",
                "0,0.214,0.168",
                "-0.158,0.214,0.085",
                "-0.139,0.214,-0.09",
                "0.019,0.214,-0.157",
                "0.148,0.214,-0.056",
                "0.148,0.214,0.095",
                "0.027,0.214,-0.003",
                "1",
                "120",
                "7",
                "0,0.214,0.168",
                "400,400,400",
                "-90,0,0"
            }
            );
            data.AddStep(action0);

            CookingStepActionData action1 = new CookingStepActionData("PourIngredientIntoGun");
            // Unlike the egg tart and cake recipes, this gun action carries no "filter" entry.
            action1.AddData(new string[] { "ingredientColor" }, new string[] { "255,208,107,255" });
            data.AddStep(action1);

            CookingStepActionData action2 = new CookingStepActionData("PastryMolds");
            // Uses the same count, molds per pastry and gun pose as the egg tart recipe.
            action2.AddData(new string[]{
                "pastryCount",
                "pastryMoldCountPerPasty",
                "pastryMoldGunPosition",
                "pastryMoldGunRotation",
            },
            new string[]{
                "6",
                "1",
                "-0.128, 0.188, 0.158",
                "-38, 16, -58",
            }
            );
            data.AddStep(action2);

            return data;
        }

        // 蛋糕的倒入成品的具体位置
        private static CookingStepData GenerateCakePastryMoldsData()
        {
            CookingStepData data = new CookingStepData();

            // 预加载模子材料
            CookingStepActionData action0 = new CookingStepActionData("LoadPastry");
            // Twelve keys match twelve values by index. All eight positions are the identical
            // point (0,0.215,0). targetIngredientCount is 8, matching the pastryCount of 8 in
            // action3.
            action0.AddData(new string[]
            {
                "ingredientResourceLocation",
                "sameName",
                "localScale",
                "targetIngredientCount",
                "pos0",
                "pos1",
                "pos2",
                "pos3",
                "pos4",
                "pos5",
                "pos6",
                "pos7",
            },
            new string[]
            {
                "KitchenScene/Ingredients/PastryMoldsCakePart",
                "0",
                "1,1,1",
                "8",
                "0,0.215,0",
                "0,0.215,0",
                "0,0.215,0",
                "0,0.215,0",
                "0,0.215,0",
                "0,0.215,0",
                "0,0.215,0",
                "0,0.215,0",
            }
            );
            data.AddStep(action0);

            // 奶油
            CookingStepActionData action1 = new CookingStepActionData("Creaming");
            // Five keys: a parent rotation of -130 about y, plus two pairs of four space-separated
            // stats numbers and a progress value (0.19, then 0.34).
            action1.AddData(new string[] { "pastryParentRotation", "targetStats0", "targetProgress0", "targetStats1", "targetProgress1" },
                new string[] {
                    "0,-130,0",
                    "0.65 1 0 1",
                    "0.19",
                    "0 0.63 0 1",
                    "0.34",
                });
            data.AddStep(action1);

            // 装糊
            CookingStepActionData action2 = new CookingStepActionData("PourIngredientIntoGun");
            // The same color and filter values as the egg tart gun step.
            action2.AddData(new string[] { "ingredientColor" }, new string[] { "255,253,186,255" });
            action2.AddData(new string[] { "filter" }, new string[] { "true" });
            data.AddStep(action2);

            CookingStepActionData action3 = new CookingStepActionData("PastryMolds");
            // Eight pastries, with a gun position and rotation that differ from the egg tart and
            // cookie recipes.
            action3.AddData(new string[]
            {
                "pastryCount",
                "pastryMoldCountPerPasty",
                "pastryMoldGunPosition",
                "pastryMoldGunRotation"
            },
            new string[]
            {
                "8",
                "1",
                "-0.084, 0.308, 0.166",
                "-35, 42, -73"
            }
            );
            data.AddStep(action3);

            // 蛋糕的额外步骤
            CookingStepActionData action4 = new CookingStepActionData("CakeExtraIngredient");
            // This action and the ornament action carry only their names and no key/value data.
            data.AddStep(action4);

            // 蛋糕装饰
            CookingStepActionData action5 = new CookingStepActionData("AddOrnament");
            data.AddStep(action5);

            return data;
        }
    }
}
