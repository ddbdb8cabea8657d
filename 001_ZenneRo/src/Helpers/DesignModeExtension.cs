/*
 * Lets any UIElement ask whether a visual designer is hosting it rather than the running
 * application.
 */
using System.Windows;
using System.ComponentModel;

namespace ZenneRo.Helpers
{
    public static class DesignModeExtension
    {
        public static bool IsInDesignMode(this UIElement uiElement)
        {
            return DesignerProperties.GetIsInDesignMode(uiElement);
        }
    }
}
