/// <summary>
/// Lists the animation states a character can be in, with NONE as the last value, 12.
/// </summary>
public enum CharacterAnimationState
{
    WaitingToBeFed = 0,
    Eat = 1,
    Drink = 2,
    Lift = 3,
    Walk = 4,
    JumpToChair = 5,
    Floating = 6,
    Landing = 7,
    StandBy_Breathing = 8,
    Standby = 9,
    Cheer = 10,
    Shock = 11,
    NONE = 12,
}
