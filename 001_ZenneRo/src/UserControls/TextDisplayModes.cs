/*
 * Implicit values 0 to 3 make Both equal Percentage | Text.
 */
using System;

namespace ZenneRo.UserControls
{
    [Flags]
    public enum TextDisplayModes
    {
        None,
        Percentage,
        Text,
        Both
    }
}
