using DG.Tweening;
using UnityEngine;

/// <summary>
/// Helpers shared by the kitchen and garden scenes.
/// </summary>
public static class CommonFunctions
{
    /// <summary>
    /// Instantiates the prefab at a Resources path with the pose it was saved with.
    /// </summary>
    public static Transform InstantiateResourceAtDefaultPosition(string path)
    {
        return (Object.Instantiate(Resources.Load(path)) as GameObject).transform;
    }

    /// <summary>
    /// Slides a prop out of view: distance world units along direction, over time seconds.
    /// </summary>
    public static void MoveOutProps(Transform prop, Vector3 direction = default(Vector3), float distance = 2f, float time = 1f)
    {
        if (direction == Vector3.zero)
        {
            direction = Vector3.right;
        }
        prop.DOMove(prop.position + direction * distance, time);
    }

    /// <summary>
    /// The angle in degrees, -90..90, between the horizontal and the line from origin to point:
    /// positive for a point below and right of origin (or above and left), negative otherwise.
    /// </summary>
    public static float CalculateAngleBasedOnTwoPoints(Vector2 origin, Vector2 point)
    {
        return Mathf.Atan((origin.y - point.y) / (point.x - origin.x)) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Says the name of the dessert with this DessertType index.
    /// </summary>
    public static void PlayDessertVoice(int dessertIndex)
    {
        SoundManager.Instance.PlayVoice("v020" + (57 + dessertIndex));
    }

    public static void PlayExtraIngredientUnlockSound()
    {
        SoundManager.Instance.PlaySound("02004");
    }

    // The extra ingredients, in unlock order, named as under
    // Resources/KitchenScene/ExtraIngredientStep/. Pizza and cake share their first two fruits.
    public static string[] GetBreadNutList()
    {
        return new[] { "Almond", "Peanut", "Walnut", "Cashew", "Pistachio", "Hazelnut", "Pecan" };
    }

    public static string[] GetPizzaFruitList()
    {
        return new[] { "Strawberry", "Blueberry", "Pineapple", "Mango", "Kiwi", "Cherry", "Banana" };
    }

    public static string[] GetCakeFruitList()
    {
        return new[] { "Strawberry", "Blueberry", "Orange", "Peach", "Grape", "Raspberry", "Apple" };
    }
}
