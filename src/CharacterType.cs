/// <summary>
/// Enumerates nine character kinds, numbered consecutively from zero.
/// </summary>
public enum CharacterType
{
    QiQi = 0,
    ChangJingLu = 1,
    CiWei = 2,
    HeMa = 3,
    LaoShu = 4,
    HuLi = 5,
    TuZi = 6,
    FengHou = 7,
    MiaoMiao = 8,
}
