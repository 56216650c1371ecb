// Stand-in for MicroStation's add-in and Windows Forms layer (Bentley.MstnPlatformNET, .WinForms), which only
// MicroStation ships: the add-in, the adapter that makes a form a host window, and the host's icons.
using System.Drawing;
using System.Windows.Forms;

namespace Bentley.MstnPlatformNET
{
    /// <summary>Where an icon comes from.</summary>
    public enum IconType { Windows }
    /// <summary>How an icon is drawn.</summary>
    public enum IconStyle { Normal }
    /// <summary>The color an icon is drawn in.</summary>
    public enum ColorIndex { Default }

    /// <summary>The host program's own add-in.</summary>
    public class SystemAddIn
    {
        private static SystemAddIn s_instance = new SystemAddIn();

        /// <summary>The host program's add-in.</summary>
        public static SystemAddIn Instance
            { get { return s_instance; } }
    }
}

namespace Bentley.MstnPlatformNET.WinForms
{
    /// <summary>A form that the host shows as one of its windows.</summary>
    public class Adapter : Form
    {
        private SystemAddIn m_addIn;

        /// <summary>Make the form a popup window of the add-in, frameless like a drop-down; the host shows it when its message loop runs.</summary>
        public void AttachToPopupWindow(SystemAddIn addIn)
        {
            m_addIn = addIn;
            FormBorderStyle = FormBorderStyle.None;
            CreateHandle();
            BeginInvoke(new MethodInvoker(ShowIfAttached));
        }

        /// <summary>Detach the form from the host's windows.</summary>
        public void DetachFromMicroStation()
        {
            m_addIn = null;
        }

        private void ShowIfAttached()
        {
            if (null != m_addIn)
            {
                Show();
            }
        }
    }

    /// <summary>A host icon; its art is a blank placeholder of the asked size.</summary>
    public class Icon : System.IDisposable
    {
        private Size m_size;

        /// <summary>Find the named icon at the asked size.</summary>
        public Icon(string name, IconType type, IconStyle style, ColorIndex color, ref Size size)
        {
            m_size = size;
        }

        /// <summary>The icon as a Windows icon.</summary>
        public System.Drawing.Icon GetIcon()
        {
            using (Bitmap art = new Bitmap(m_size.Width, m_size.Height))
            {
                return System.Drawing.Icon.FromHandle(art.GetHicon());
            }
        }

        /// <summary>Release the icon.</summary>
        public void Dispose()
        {
        }
    }
}
