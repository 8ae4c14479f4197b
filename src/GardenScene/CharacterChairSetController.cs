using BakingCommon;

namespace GardenScene
{
    /// <summary>
    /// Hands the chairs to the invited guests in turn. After the last chair it starts again at the
    /// first, so the fifth guest takes the seat of the oldest one.
    /// </summary>
    public class CharacterChairSetController : Singleton<CharacterChairSetController>
    {
        public int currentChairIndex;

        public int GetCurrentChairIndex()
        {
            return currentChairIndex;
        }

        public void IncrementChairIndex()
        {
            currentChairIndex = (currentChairIndex + 1) % Singleton<ReferencePositionParentController>.Instance.chairTransformList.Count;
        }
    }
}
