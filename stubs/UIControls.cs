// Stand-in for Bentley's UI controls (Bentley.UI.Controls.WinForms), which only MicroStation ships:
// the plain members that the material control calls.
using System.Drawing;
using System.Windows.Forms;

namespace Bentley.UI.Controls.WinForms
{
    /// <summary>A combo box; the host's one also shows images beside its items.</summary>
    public class ImageComboBox : ComboBox
    {
    }

    /// <summary>A combo box item that shows as a separator line.</summary>
    public class SeparatorListBoxItem
    {
        /// <summary>The separator line shown for the item.</summary>
        public override string ToString()
        {
            return new string('\u2500', 16);
        }
    }

    /// <summary>Scales points and sizes by a dpi factor.</summary>
    public class DpiUtilities
    {
        private double m_factor;

        /// <summary>Create with the factor to scale by.</summary>
        public DpiUtilities(double factor)
        {
            m_factor = factor;
        }

        /// <summary>The point scaled by the factor.</summary>
        public Point DpiScaled(Point point)
        {
            return new Point((int)(point.X * m_factor), (int)(point.Y * m_factor));
        }

        /// <summary>The size scaled by the factor.</summary>
        public Size DpiScaled(Size size)
        {
            return new Size((int)(size.Width * m_factor), (int)(size.Height * m_factor));
        }
    }
}
