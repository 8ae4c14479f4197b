/*
 * Builds the cooking-step list for the extra-ingredient stage, based on the dessert type read from
 * global state at call time. Cake gets an empty list. Pizza gets LoadCookingResult then
 * PizzaExtraIngredients, with no parameters. Every other type, including unlisted values, falls
 * back to the egg tart sequence. Steps are named by strings and carry their parameters as parallel
 * string arrays. Names and value formats must therefore match exactly what the step handlers
 * expect.
 */
namespace KitchenScene
{
    public class ExtraIngredientDataGenerator
    {
        public static CookingStepData GenerateExtraIngredientStepData()
        {
            switch (GlobalGameState.currentDessertType)
            {
                case DessertType.Bread:
                    return GenerateEggTartData();
                case DessertType.Cookie:
                    return GenerateEggTartData();
                case DessertType.Donut:
                    return GenerateEggTartData();
                case DessertType.EggTart:
                    return GenerateEggTartData();
                case DessertType.Cake:
                    return GenerateCakeData();
                case DessertType.Pizza:
                    return GeneratePizzaData();
                case DessertType.Pudding:
                    return GenerateEggTartData();
                default:
                    return GenerateEggTartData();
            }
        }

        static CookingStepData GenerateEggTartData()
        {
            CookingStepData data = new CookingStepData();

            {
                // Runs before the ingredient step, since steps are added in order.
                CookingStepActionData stepData = new CookingStepActionData("LoadCookingResult");
                data.AddStep(stepData);
            }

            {
                CookingStepActionData stepData = new CookingStepActionData("EggTartExtraIngredients");
                // Keys and values pair up by index, so both arrays must keep the same length
                // (eleven) and order. Single vectors are written as comma-separated x,y,z. Tween
                // entries hold two such vectors separated by a space. The ingredient count "7" is
                // also passed as text.
                stepData.AddData(
                    new string[] { "ingredientSourceLocation", "ingredientCount", "ingredientLocalPosition", "ingredientLocalScale", "ingredientLocalRotation", "ingredientTweenRotation", "resultLocalPosition", "resultLocalScale", "resultLocalRotation", "resultTweenScale", "resultTweenRotation" },
                    new string[] { "KitchenScene/ExtraIngredientStep/GuoJiang/GuoJiang", "7", "0,0.134,0.03", "0.5,0.5,0.5", "0,90,0", "30,180,0 30,180,40", "0,0.052,0", "0,0,0", "0,0,0", "0,1,0 1,1,1", "0,0,0 0,0,0" });
                data.AddStep(stepData);
            }

            return data;
        }

        static CookingStepData GenerateCakeData()
        {
            // No steps are added, so the cake gets an empty sequence.
            CookingStepData data = new CookingStepData();
            return data;
        }

        static CookingStepData GeneratePizzaData()
        {
            CookingStepData data = new CookingStepData();
            {
                CookingStepActionData stepData = new CookingStepActionData("LoadCookingResult");
                data.AddStep(stepData);
            }

            {
                // This step is given no key/value data, unlike the egg tart one.
                CookingStepActionData stepData = new CookingStepActionData("PizzaExtraIngredients");
                data.AddStep(stepData);
            }

            return data;
        }
    }
}
