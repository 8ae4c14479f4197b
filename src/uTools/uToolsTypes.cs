/*
 * Defines loop styles, play directions and pointer triggers used by uTools tweens.
 */
namespace uTools
{
    public enum LoopStyle
    {
        Once = 0,
        Loop = 1,
        PingPong = 2,
    }

    public enum PlayDirection
    {
        /// <summary>
        /// Reverse and Forward are -1 and 1, with Toggle at zero.
        /// </summary>
        Reverse = -1,
        Toggle = 0,
        Forward = 1,
    }

    public enum Trigger
    {
        OnPointerEnter = 0,
        OnPointerDown = 1,
        OnPointerClick = 2,
        OnPointerUp = 3,
        OnPointerExit = 4,
    }
}
