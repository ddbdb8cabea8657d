/*
 * Direction values are signs, +1 or -1, usable directly as multipliers.
 */
namespace ZenneRo.UserControls
{
    public enum RotationType
    {
        Clockwise = 1,
        CounterClockwise = -1
    }
}
