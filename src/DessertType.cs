/// <summary>
/// Lists seven dessert types, valued 0 through 6 in declaration order.
/// </summary>
public enum DessertType
{
    Pudding = 0,
    EggTart = 1,
    Donut = 2,
    Cookie = 3,
    Bread = 4,
    Pizza = 5,
    Cake = 6,
}
