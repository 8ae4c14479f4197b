/// <summary>
/// The actions of the mixer step; MixerStepDataGenerator hands their names to MixerStepController,
/// which matches them as strings, so a name here must stay equal to its case there.
/// </summary>
public enum MixerStep
{
    Wait,
    AddButter,
    BreakEgg,
    AddSugar,
    AddMilk,
    AddFlour,
    MixingToDough,
    MixingToLiquid
}
