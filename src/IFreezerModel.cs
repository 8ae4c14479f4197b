/// <summary>
/// Requires two parameterless callbacks, OnRefrigerationEnd and OnRefrigerationEndDisplay, for the
/// end of refrigeration.
/// </summary>
public interface IFreezerModel
{
    void OnRefrigerationEnd();
    void OnRefrigerationEndDisplay();
}
