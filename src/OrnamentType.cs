/// <summary>
/// Lists five ornament kinds, from Chair at 0 to TeaPot at 4.
/// </summary>
public enum OrnamentType
{
    Chair = 0,
    TableCloth = 1,
    Plate = 2,
    TeaCup = 3,
    TeaPot = 4,
}
