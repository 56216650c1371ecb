// Stand-in for MicroStation's GUI layer (Bentley.MstnPlatformNET.GUI), which only MicroStation ships:
// a form manager that keeps named forms, each given its top-level window by its creator.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Bentley.MstnPlatformNET.GUI
{
    /// <summary>Facts about the screen.</summary>
    public static class GuiInteropHelper
    {
        /// <summary>The screen's vertical dpi over 96.</summary>
        public static double GetDPIHeightFactor()
        {
            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                return graphics.DpiY / 96.0;
            }
        }
    }

    /// <summary>Makes the top-level window of a GuiForm.</summary>
    public interface ITopLevelFormCreator
    {
        /// <summary>The top-level window of the form.</summary>
        Form CreateTopLevelForm(GuiForm form);
        /// <summary>The tool bar of the form's top-level window, or null.</summary>
        ToolBar GetToolBarForTopLevelForm(GuiForm form);
        /// <summary>The main menu of the form's top-level window, or null.</summary>
        MainMenu GetMainMenuForTopLevelForm(GuiForm form);
    }

    /// <summary>Keeps the host's forms by name.</summary>
    public class FormManager
    {
        private static FormManager s_instance = new FormManager();
        private Dictionary<string, GuiForm> m_forms = new Dictionary<string, GuiForm>();

        /// <summary>The host's form manager.</summary>
        public static FormManager Instance
            { get { return s_instance; } }

        /// <summary>The form of that name, made with the creator when there is none.</summary>
        public GuiForm GetOrCreateForm(string name, ITopLevelFormCreator creator, string description)
        {
            GuiForm form;
            if (!m_forms.TryGetValue(name, out form))
            {
                form = new GuiForm(creator);
                m_forms[name] = form;
            }
            return form;
        }

        /// <summary>Forget the form, so that its name makes a new one.</summary>
        public void RemoveForm(GuiForm form)
        {
            foreach (KeyValuePair<string, GuiForm> entry in m_forms)
            {
                if (entry.Value == form)
                {
                    m_forms.Remove(entry.Key);
                    return;
                }
            }
        }
    }

    /// <summary>A host form; its top-level window is made by its creator when first needed.</summary>
    public class GuiForm : IDisposable
    {
        private ITopLevelFormCreator m_creator;
        private Form m_topLevelForm;

        /// <summary>Create a form whose window the creator makes.</summary>
        public GuiForm(ITopLevelFormCreator creator)
        {
            m_creator = creator;
        }

        /// <summary>The form's top-level window.</summary>
        public Form WinformsControl
        {
            get
            {
                if (null == m_topLevelForm && null != m_creator)
                {
                    m_topLevelForm = m_creator.CreateTopLevelForm(this);
                }
                return m_topLevelForm;
            }
        }

        /// <summary>Put the control's Windows Forms control into the top-level window.</summary>
        public void AddControl(GuiControl control)
        {
            WinformsControl.Controls.Add(control.WinformsControl);
        }

        /// <summary>Show the top-level window.</summary>
        public void Show()
        {
            WinformsControl.Show();
        }

        /// <summary>Let go of the creator and the window; closing the window is its owner's.</summary>
        public void Dispose()
        {
            m_creator = null;
            m_topLevelForm = null;
        }
    }

    /// <summary>A host control wrapping a Windows Forms control.</summary>
    public class GuiControl
    {
        /// <summary>The wrapped control.</summary>
        public Control WinformsControl { get; set; }
    }
}
