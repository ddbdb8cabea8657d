/*
 * A WinForms ToolStripContainer that paints a resource image at its native size over the standard
 * background, placed from the content panel's height.
 */
using System.Windows.Forms;
using System.Drawing;

namespace ZenneRo.UserControls
{
    public class MyToolstrip : ToolStripContainer
    {
        Image backgroundImage = ZenneRo.Properties.Resources.Sharing_Background;

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            // The image's left edge is at x 0 and its top is the content panel height minus the
            // image height. For example, a 300-pixel panel with a 100-pixel image draws from y
            // 200.
            Rectangle rect = new Rectangle(0, this.ContentPanel.Height - backgroundImage.Height,
                                       backgroundImage.Width, backgroundImage.Height);
            e.Graphics.DrawImage(backgroundImage, rect);
        }
    }
}
