/*
 * A Windows Forms user control lets the user pick a material, optionally after choosing a palette,
 * and MaterialDialog hosts that control in a platform popup form. Each constructor stores its
 * options, then calls GetDimensions to size the layout from system metrics, InitializeComponent to
 * build the child controls with those sizes, CreatePaletteList, and finally SelectInitialSelection
 * to choose a palette in the combo. The remove and override buttons update the selection fields
 * and call IMaterialControlUser.Finished. MaterialDialog implements that interface and raises
 * MaterialSelected with the control as sender, so a subscriber reads MaterialName, PaletteName,
 * Override and the other properties from it. The large-icon or list view choice is kept in a
 * MaterialControlState. MaterialDialog.ShowDialog builds and attaches the control, and
 * DestroyTopLevelForm detaches and disposes the form.
 */
using System;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Bentley.UI.Controls.WinForms;
using Bentley.MstnPlatformNET.GUI;

namespace Bentley.MstnPlatformNET.MaterialControl
{
    /// <summary>
    /// This is a UserControl that allows selection of a material.
    /// A palette may optionally be selected first.
    /// It will automatically populate itself with the names of all materials found in the user's palettes.
    /// <P>
    /// After a selection:
    ///	<UL><LI>MaterialName contains the name of the material.
    ///	<LI>PaletteName contains the name of the palette to which this name belongs (may be empty)
    /// <LI>PaletteFile contains the full path of the palette to which this name belongs (may be empty)
    /// <LI>PaletteType contains the type of the palette to which this name belongs
    /// <LI>Your IMaterialControlUser.Finished method will be invoked when the selection is made
    /// </UL>
    /// </P>
    /// </summary>
    public partial class MaterialSpecificationControl : System.Windows.Forms.UserControl
	{
        /// <summary>
        /// Indexes for GetSystemMetrics: vertical scroll bar width, icon grid cell width and small
        /// icon width, all in pixels.
        /// </summary>
        private const int SM_CXVSCROLL = 2;
        private const int SM_CXICONSPACING = 38;
        private const int SM_CXSMICON = 49;

        /// <summary>
        /// Returns the requested system metric in pixels, or 0 if the index is not recognised.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int GetSystemMetrics(int index);

        /// <summary>
        /// Fixed client height that HandleResize always restores, whatever height the control is
        /// given.
        /// </summary>
        private int m_windowHeight;
        /// <summary>
        /// Width of one icon column, computed in GetDimensions; HandleResize only widens the
        /// control in whole multiples of it.
        /// </summary>
        private int m_columnSpacing;
        /// <summary>
        /// Width given to the preview list view, equal to three columns plus a scroll bar and a
        /// small margin.
        /// </summary>
        private int m_minimumListViewSize;
        /// <summary>
        /// Smallest client width, eight pixels wider than the list view.
        /// </summary>
        private int m_minimumWindowSize;
        private ImageComboBox m_paletteCombo;
        private Label m_paletteLabel;
        private ListView m_previewListView;
        private ContextMenu m_popUpMenu;
        private MenuItem m_asList;
        private MenuItem m_asLargeIcons;
        private MenuItem m_asSmallIcons;
        /// <summary>
        /// Points to the context menu item that is currently checked, so the view handlers can
        /// uncheck it before checking another.
        /// </summary>
        private MenuItem m_asCurrent;
        private PictureBox m_asLargeIconsBox;
        private PictureBox m_asListBox;
        private Button m_removeBox;
        private Button m_overrideOn;
        private Button m_overrideOff;
        private Color m_backColor;
        private string m_materialName;
        private string m_paletteName;
        private string m_paletteFile;
        /// <summary>
        /// Set from outside the shown members; the constructors leave it at its default of 0.
        /// </summary>
        private int m_paletteType;
        private bool m_override;
        /// <summary>
        /// Lets a caller tell a press of OverrideOn or OverrideOff apart from a material pick or
        /// removal, since Finished is called for all of them.
        /// </summary>
        private bool m_overrideButtonClicked;
        private bool m_showOverrideButtons;
        private bool m_showInternals;
        private bool m_showRemoveButton;
        private IMaterialControlUser m_controlUser;
        /// <summary>
        /// Holds the DisplayAsListView setting; InitializeComponent treats nonzero as list view and
        /// zero as large icons.
        /// </summary>
        private MaterialControlState m_state;
        private Bentley.UI.Controls.WinForms.DpiUtilities m_dpiUtils;

        /// <summary>
        /// Created on first use by GetLocalizedString and then shared by all instances.
        /// </summary>
        static System.Resources.ResourceManager	s_stringResourceManager = null;
        /// <summary>
        /// Static, so every instance uses the same value when no palette name is passed in.
        /// </summary>
        static string s_lastSelectedPalette = null;


		/// <summary>
		/// Create a MaterialSpecificationControl, specifying everything.
		/// </summary>
		/// <param name="material"> Initial material name to be displayed - may be null or empty, in which case no material is displayed. </param>
		/// <param name="palette"> Initial palette to be displayed - may be empty in which case the last palette selected is shown.</param>
		/// <param name="userControl"> Implementation of IMaterialControlUser to be notified when selection is made</param>
		/// <param name="showInternalPalette"> Include materials from the internal palette in the displayed list</param>
		/// <param name="backColor"> Specifies back color for the control</param>
		/// <param name="initialOverride"> Specifies initial state of Override flag </param>
		/// <param name="showOverrideButtons"> Specifies whether to show OverrideOn and OverrideOff buttons</param>
		/// <param name="showRemoveButton"> Specifies whether the Remove Material icon is shown </param>
        public MaterialSpecificationControl(string material, string palette, IMaterialControlUser userControl, bool showInternalPalette, Color backColor, bool initialOverride, bool showOverrideButtons, bool showRemoveButton)
        {
            // Stays false until every setup step has finished, so the finally block can dispose
            // the half-built control if any step throws.
            bool success = false;
            try
            {
                // Material and palette may be null or empty; SelectInitialSelection then uses the
                // last selected palette.
                m_materialName = material;
                m_paletteName = palette;
                m_controlUser = userControl;
                m_showOverrideButtons = showOverrideButtons;
                m_showInternals = showInternalPalette;
                m_override = initialOverride;
                m_overrideButtonClicked = false;
                m_showRemoveButton = showRemoveButton;
                m_backColor = backColor;

                // GetDimensions must come before InitializeComponent, which reads
                // m_minimumListViewSize, m_minimumWindowSize and m_windowHeight to lay out the
                // controls.
                GetDimensions();

                InitializeComponent();

                // Runs after InitializeComponent because m_paletteCombo is only created there, and
                // before SelectInitialSelection, which reads the combo's items.
                CreatePaletteList();

                // Setting the combo's index here raises SelectedIndexChanged, so
                // PaletteComboSelectionChanged runs during construction.
                SelectInitialSelection();

                success = true;
            }
            finally
            {
                if (!success)
                {
                    // The exception still propagates; this only releases the native resources the
                    // partly built control already holds.
                    base.Dispose(true);
                }
            }
        }

		/// <summary>
		/// Create a MaterialSpecificationControl without an initial material or palette.
		/// </summary>
        public MaterialSpecificationControl(IMaterialControlUser controlUser, bool showInternalPalette, bool initialOverride, Color backColor)
		{
            // Shows both the override buttons and the remove button and starts with no material or
            // palette.
            bool success = false;
            try
            {
                m_materialName = string.Empty;
                m_paletteName = string.Empty;
                m_controlUser = controlUser;
                m_showOverrideButtons = true;
                m_showInternals = showInternalPalette;
                m_override = initialOverride;
                m_overrideButtonClicked = false;
                m_showRemoveButton = true;
                m_backColor = backColor;

                GetDimensions();

                InitializeComponent();

                CreatePaletteList();

                SelectInitialSelection();

                success = true;
            }
            finally
            {
                if (!success)
                {
                    base.Dispose(true);
                }
            }
        }

		/// <summary>
		/// Create a MaterialSpecificationControl with the override buttons shown.
		/// </summary>
        public MaterialSpecificationControl(string material, string palette, IMaterialControlUser controlUser, bool showInternalPalette, Color backColor, bool initialOverride)
        {
            // Shows the override and remove buttons and uses the caller's initial override state.
            bool success = false;
            try
            {
                m_materialName = material;
                m_paletteName = palette;
                m_controlUser = controlUser;
                m_showOverrideButtons = true;
                m_showInternals = showInternalPalette;
                m_override = initialOverride;
                m_overrideButtonClicked = false;
                m_showRemoveButton = true;
                m_backColor = backColor;

                GetDimensions();

                InitializeComponent();

                CreatePaletteList();

                SelectInitialSelection();

                success = true;
            }
            finally
            {
                if (!success)
                {
                    base.Dispose(true);
                }
            }
        }

		/// <summary>
		/// This version hides the override buttons and sets the Override flag.
		/// </summary>
        public MaterialSpecificationControl(string material, string palette, IMaterialControlUser controlUser, bool showInternalPalette, Color backColor)
        {
            // Hides the override buttons and forces Override to true, so it stays true unless
            // those buttons could be pressed.
            bool success = false;
            try
            {
                m_materialName = material;
                m_paletteName = palette;
                m_controlUser = controlUser;
                m_showOverrideButtons = false;
                m_showInternals = showInternalPalette;
                m_override = true;
                m_overrideButtonClicked = false;
                m_showRemoveButton = true;
                m_backColor = backColor;

                GetDimensions();

                InitializeComponent();

                CreatePaletteList();

                SelectInitialSelection();

                success = true;
            }
            finally
            {
                if (!success)
                {
                    base.Dispose(true);
                }
            }
        }

		/// <summary>
		/// This version uses a white back color.
		/// </summary>
        public MaterialSpecificationControl(string material, string palette, IMaterialControlUser controlUser, bool showInternalPalette)
        {
            // Same as the constructor above, but the back color is fixed to white.
            bool success = false;
            try
            {
                m_materialName = material;
                m_paletteName = palette;
                m_controlUser = controlUser;
                m_showOverrideButtons = false;
                m_showInternals = showInternalPalette;
                m_override = true;
                m_overrideButtonClicked = false;
                m_showRemoveButton = true;
                m_backColor = Color.White;

                GetDimensions();

                InitializeComponent();

                CreatePaletteList();

                SelectInitialSelection();

                success = true;
            }
            finally
            {
                if (!success)
                {
                    base.Dispose(true);
                }
            }
        }

		/// <summary>
		/// This version makes the showInternalPalette an option rather than requiring use.
		/// </summary>
        public MaterialSpecificationControl(string material, string palette, IMaterialControlUser controlUser)
        {
            // Hides the internal palette and the override buttons and uses the system Control
            // color for the background.
            bool success = false;
            try
            {
                m_materialName = material;
                m_paletteName = palette;
                m_controlUser = controlUser;
                m_showOverrideButtons = false;
                m_showInternals = false;
                m_override = true;
                m_overrideButtonClicked = false;
                m_showRemoveButton = true;
                m_backColor = SystemColors.Control;

                GetDimensions();

                InitializeComponent();

                CreatePaletteList();

                SelectInitialSelection();

                success = true;
            }
            finally
            {
                if (!success)
                {
                    base.Dispose(true);
                }
            }
        }


		/// <summary>
		/// This version makes the palette name and material name optional
		/// </summary>
        public MaterialSpecificationControl(IMaterialControlUser controlUser)
        {
            // Same as the constructor above, but with empty material and palette names.
            bool success = false;
            try
            {
                m_materialName = string.Empty;
                m_paletteName = string.Empty;
                m_controlUser = controlUser;
                m_showOverrideButtons = false;
                m_showInternals = false;
                m_override = true;
                m_overrideButtonClicked = false;
                m_showRemoveButton = true;
                m_backColor = SystemColors.Control;

                GetDimensions();

                InitializeComponent();

                CreatePaletteList();

                SelectInitialSelection();

                success = true;
            }
            finally
            {
                if (!success)
                {
                    base.Dispose(true);
                }
            }
        }


		/// <summary>
		/// Get the string that the user selected for the material.
		/// </summary>
		public string MaterialName
			{ get { return m_materialName; } }
		/// <summary>
		/// Get the string that the user selected for the palette.
		/// </summary>
		public string PaletteName
			{ get { return m_paletteName; } }
		/// <summary>
		/// Get the string that the user selected for the palette file.
		/// </summary>
		public string PaletteFile 
			{ get{ return m_paletteFile; }}
		/// <summary>
		/// Get the type of the selected palette.
		/// </summary>
		public int PaletteType
			{ get { return m_paletteType; } }

		/// <summary>
		/// Get the state of the Override flag (that is, whether the user wants to override or not)
		/// </summary>
		public bool Override
			{ get { return m_override; } }

		/// <summary>
		/// Get whether the user clicked one of the override buttons.
		/// </summary>
		public bool OverrideButtonClicked
			{ get { return m_overrideButtonClicked; }}


		// Gets the default dimensions for the popup window
        private void GetDimensions()
        {
            // Worked example, if the metrics are 75 for icon spacing, 16 for the small icon and 17
            // for the scroll bar: the column width before ApplyAspectRatio is (36 - 16) * 2 + 75 =
            // 115.
            int iconSpacing = GetSystemMetrics(SM_CXICONSPACING);
            int smallIconWidth = GetSystemMetrics(SM_CXSMICON);
            int scrollBarWidth = GetSystemMetrics(SM_CXVSCROLL);
            int smallIconDialogWidth = ApplyAspectRatio((36 - smallIconWidth) * 2 + iconSpacing, "ASPECT_OVERRIDE_MATERIAL_CONTROL_TOPROW");

            m_columnSpacing = smallIconDialogWidth;

            // Continuing the example with a column width of 115: 115 * 3 + 17 + 7 = 369 for the
            // list view and 377 for the window.
            int minimumWindowSize = (smallIconDialogWidth * 3) + scrollBarWidth + 7;

            m_minimumListViewSize = minimumWindowSize;
            m_minimumWindowSize = minimumWindowSize + 8;
            m_windowHeight = 380;

        }

		// if there's an initial palette set, attempt to locate it and display it
        private void SelectInitialSelection()
        {
            // Falls back to the first entry when no name is known or the name is not in the combo.
            int paletteIndex = 0;
            // With an empty combo nothing is selected and no selection event fires.
            if (m_paletteCombo.Items.Count > 0)
            {
                // A null or empty palette name is replaced by the static last-selected palette,
                // which may itself be null.
                if (null == m_paletteName || m_paletteName.Equals(string.Empty))
                {
                    m_paletteName = s_lastSelectedPalette;
                }
                if (null != m_paletteName)
                {
                    paletteIndex = m_paletteCombo.FindStringExact(m_paletteName);
                    if (paletteIndex < 0)
                    {
                        paletteIndex = 0;
                    }
                }
                m_paletteCombo.SelectedIndex = paletteIndex;
            }
        }

        /// <summary>
        /// Handles every palette change, including the one made in SelectInitialSelection.
        /// </summary>
        private void PaletteComboSelectionChanged(object sender, System.EventArgs e)
        {
            ImageComboBox cb = sender as ImageComboBox;
            // Separator rows in the combo are skipped, so SynchronizeComboButtons runs only for
            // real palette entries.
            if ((null != cb) && (typeof(SeparatorListBoxItem) != cb.SelectedItem.GetType()))
            {
                SynchronizeComboButtons();
            }
        }

        /// <summary>
        /// Runs when focus leaves the control and empties the combo, the list view items and the
        /// large image list created in InitializeComponent.
        /// </summary>
        private void LeaveDropDown(object sender, System.EventArgs e)
        {
            m_paletteCombo.Items.Clear();
            m_previewListView.Items.Clear();
            m_previewListView.LargeImageList.Images.Clear();
        }

		// The context menu has been selected
        private void HandlePopUp(object sender, System.EventArgs e)
        {
            // The previous item is unchecked first, so only one view item is checked at a time.
            m_asCurrent.Checked = false;
            MenuItem item = sender as MenuItem;
            // Compares menu item references, so only the three items created in
            // InitializeComponent match. Unlike the picture-box handlers, this does not write
            // m_state.
            if (item == m_asLargeIcons)
            {
                m_previewListView.View = View.LargeIcon;
                m_asCurrent = m_asLargeIcons;
                m_asLargeIconsBox.BorderStyle = BorderStyle.Fixed3D;
                m_asListBox.BorderStyle = BorderStyle.FixedSingle;
            }
            else if (item == m_asList)
            {
                m_previewListView.View = View.List;
                m_asCurrent = m_asList;
                m_asLargeIconsBox.BorderStyle = BorderStyle.FixedSingle;
                m_asListBox.BorderStyle = BorderStyle.Fixed3D;
            }
            else if (item == m_asSmallIcons)
            {
                m_previewListView.View = View.SmallIcon;
                m_asCurrent = m_asSmallIcons;
                m_asLargeIconsBox.BorderStyle = BorderStyle.FixedSingle;
                m_asListBox.BorderStyle = BorderStyle.Fixed3D;
            }
            // Whichever branch ran, m_asCurrent now names the chosen item. If no branch matched,
            // the previous item is checked again.
            m_asCurrent.Checked = true;
            m_previewListView.Invalidate();
        }

        /// <summary>
        /// Snaps the width to the minimum plus whole icon columns and resets the height to
        /// m_windowHeight.
        /// </summary>
        private void HandleResize(object sender, EventArgs e)
        {
            int minimumWindowSize = m_minimumWindowSize;  // pixels, full size, determined in constructor
            int columnWidth = m_columnSpacing;            // pixels

            // Worked example with a minimum of 377 and a column of 115: a width of 650 gives an
            // extra width of 273, a factor of 2 and a client width of 607. A width below 492 falls
            // back to 377.
            if (Width >= columnWidth + minimumWindowSize)
            {
                int extraWidth = Width - minimumWindowSize;
                int factor = extraWidth / columnWidth;
                ClientSize = new Size(columnWidth * factor + minimumWindowSize, m_windowHeight);
            }
            else
            {
                ClientSize = new Size(minimumWindowSize, m_windowHeight);
            }

            Invalidate();
        }

        /// <summary>
        /// Uses the same steps as the Large Icons menu choice and also stores 0 in m_state, the
        /// value InitializeComponent reads as large-icon view.
        /// </summary>
        private void AsLargeIconsBoxClicked(object sender, System.EventArgs e)
        {
            m_asLargeIconsBox.BorderStyle = BorderStyle.Fixed3D;
            m_asListBox.BorderStyle = BorderStyle.FixedSingle;

            m_state.DisplayAsListView = 0;
            m_state.Save();

            m_asCurrent.Checked = false;
            m_previewListView.View = View.LargeIcon;
            m_asCurrent = m_asLargeIcons;
            m_asCurrent.Checked = true;
            m_previewListView.Invalidate();
        }

        /// <summary>
        /// Stores 1 in m_state; InitializeComponent treats any nonzero value as list view when it
        /// builds the control.
        /// </summary>
        private void AsListBoxClicked(object sender, System.EventArgs e)
        {
            m_asLargeIconsBox.BorderStyle = BorderStyle.FixedSingle;
            m_asListBox.BorderStyle = BorderStyle.Fixed3D;

            m_state.DisplayAsListView = 0x1;
            m_state.Save();

            m_asCurrent.Checked = false;
            m_previewListView.View = View.List;
            m_asCurrent = m_asList;
            m_asCurrent.Checked = true;
            m_previewListView.Invalidate();
        }

		// We want to clear out the selection and send the notification message
        private void RemoveBoxClicked(object sender, System.EventArgs e)
        {
            // Empty names tell the receiver that the material was removed. PaletteFile and
            // PaletteType are left unchanged.
            m_materialName = string.Empty;
            m_paletteName = string.Empty;

            m_controlUser.Finished();
        }

		// We want to set the override flag to true and then send the notification message
        private void OverrideOnClicked(object sender, System.EventArgs e)
        {
            // Only the flags change; the material and palette fields keep their current values.
            m_override = true;
            m_overrideButtonClicked = true;

            m_controlUser.Finished();
        }

		// We want to set the override flag to false and then send the notification message
        private void OverrideOffClicked(object sender, System.EventArgs e)
        {
            // The same as OverrideOnClicked, but it stores false; OverrideButtonClicked is true
            // after either button.
            m_override = false;
            m_overrideButtonClicked = true;

            m_controlUser.Finished();
        }


        // Initialize the dialog layout
        private void InitializeComponent()
        {
            m_previewListView = new ListView();
            m_state = new MaterialControlState();
            m_dpiUtils = new Bentley.UI.Controls.WinForms.DpiUtilities(GuiInteropHelper.GetDPIHeightFactor());
            SuspendLayout();

            System.Drawing.Size iconSize = new System.Drawing.Size(16, 16);

            // As region
            m_asLargeIconsBox = new PictureBox();
            Bentley.MstnPlatformNET.WinForms.Icon asIcon = new Bentley.MstnPlatformNET.WinForms.Icon("ThumbnailView", IconType.Windows, IconStyle.Normal, ColorIndex.Default, ref iconSize);
            if (asIcon != null)
            {
                System.Drawing.Icon osIcon = asIcon.GetIcon();
                if (osIcon != null)
                {
                    m_asLargeIconsBox.Image = osIcon.ToBitmap();
                }
                ((IDisposable)asIcon).Dispose();
            }
            m_asLargeIconsBox.BorderStyle = BorderStyle.Fixed3D;
            m_asLargeIconsBox.Location = m_dpiUtils.DpiScaled(new System.Drawing.Point(ApplyAspectRatio(225, "ASPECT_OVERRIDE_MATERIAL_CONTROL_TOPROW"), 10));
            m_asLargeIconsBox.Name = "AsLargeIconsBox";
            m_asLargeIconsBox.Size = new System.Drawing.Size(16, 16);
            m_asLargeIconsBox.TabIndex = 3;
            m_asLargeIconsBox.Click += new System.EventHandler(AsLargeIconsBoxClicked);

            m_asListBox = new PictureBox();
            Bentley.MstnPlatformNET.WinForms.Icon listIcon = new Bentley.MstnPlatformNET.WinForms.Icon("ListView", IconType.Windows, IconStyle.Normal, ColorIndex.Default, ref iconSize);
            if (listIcon != null)
            {
                System.Drawing.Icon osIcon = listIcon.GetIcon();
                if (osIcon != null)
                {
                    m_asListBox.Image = osIcon.ToBitmap();
                }
                ((IDisposable)listIcon).Dispose();
            }
            m_asListBox.BorderStyle = BorderStyle.FixedSingle;
            m_asListBox.Location = m_asLargeIconsBox.Location + new System.Drawing.Size(20, 0);
            m_asListBox.Name = "AsList";
            m_asListBox.Size = new System.Drawing.Size(16, 16);
            m_asListBox.TabIndex = 4;
            m_asListBox.Click += new System.EventHandler(AsListBoxClicked);

            // Remove region
            if (m_showRemoveButton)
            {
                m_removeBox = new Button();
                Bentley.MstnPlatformNET.WinForms.Icon removeIcon = new Bentley.MstnPlatformNET.WinForms.Icon("Delete", IconType.Windows, IconStyle.Normal, ColorIndex.Default, ref iconSize);
                if (removeIcon != null)
                {
                    System.Drawing.Icon osIcon = removeIcon.GetIcon();
                    if (osIcon != null)
                    {
                        m_removeBox.Image = osIcon.ToBitmap();
                    }
                    ((IDisposable)removeIcon).Dispose();
                }
                m_removeBox.Location = m_asListBox.Location + new System.Drawing.Size(20, 0);
                m_removeBox.Name = "Remove";
                m_removeBox.Size = new System.Drawing.Size(16, 16);
                m_removeBox.TabIndex = 4;
                m_removeBox.Click += new System.EventHandler(RemoveBoxClicked);
            }

            // popup menu for as region
            m_popUpMenu = new ContextMenu();
            m_asList = new MenuItem("List", new EventHandler(HandlePopUp));
            m_asLargeIcons = new MenuItem("Large Icons", new EventHandler(HandlePopUp));
            m_asSmallIcons = new MenuItem("Small Icons", new EventHandler(HandlePopUp));
            m_popUpMenu.MenuItems.Add(m_asLargeIcons);
            m_popUpMenu.MenuItems.Add(m_asList);

            if (0 != m_state.DisplayAsListView)
            {
                m_asList.Checked = true;
                m_asCurrent = m_asList;
                m_asLargeIconsBox.BorderStyle = BorderStyle.FixedSingle;
                m_asListBox.BorderStyle = BorderStyle.Fixed3D;
                m_previewListView.View = View.List;
            }
            else
            {
                m_asLargeIcons.Checked = true;
                m_asCurrent = m_asLargeIcons;
            }

            // Label
            m_paletteLabel = new Label();
            m_paletteLabel.Location = new System.Drawing.Point(4, 10);
            m_paletteLabel.Name = "PaletteLabel";
            m_paletteLabel.Size = m_dpiUtils.DpiScaled(new System.Drawing.Size(ApplyAspectRatio(58, "ASPECT_OVERRIDE_MATERIAL_CONTROL_TOPROW"), 16));
            m_paletteLabel.TabIndex = 1;
            m_paletteLabel.Text = GetLocalizedString("Palette");
            m_paletteLabel.TextAlign = ContentAlignment.TopRight;

            // Combobox
            m_paletteCombo = new ImageComboBox();
            m_paletteCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            m_paletteCombo.Location = m_dpiUtils.DpiScaled(new System.Drawing.Point(ApplyAspectRatio(70, "ASPECT_OVERRIDE_MATERIAL_CONTROL_TOPROW"), 8));
            m_paletteCombo.Name = "PaletteCombo";
            m_paletteCombo.Size = m_dpiUtils.DpiScaled(new System.Drawing.Size(ApplyAspectRatio(150, "ASPECT_OVERRIDE_MATERIAL_CONTROL_TOPROW"), 21));
            m_paletteCombo.TabIndex = 2;
            m_paletteCombo.SelectedIndexChanged += new System.EventHandler(PaletteComboSelectionChanged);
            m_paletteCombo.DropDownWidth = m_paletteCombo.Size.Width * 2;

            m_previewListView.Location = m_dpiUtils.DpiScaled( new System.Drawing.Point(4, 35));
            m_previewListView.Name = "PreviewListView";
            m_previewListView.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            if (m_showOverrideButtons)
            {
                m_previewListView.Size = new Size(m_minimumListViewSize, 290);
            }
            else
            {
                m_previewListView.Size = new Size(m_minimumListViewSize, 340);
            }
            m_previewListView.GridLines = true;
            m_previewListView.TabIndex = 0;
            m_previewListView.MultiSelect = false;
            m_previewListView.Activation = ItemActivation.OneClick;
            m_previewListView.Click += new System.EventHandler(PreviewListViewSelectionChanged);
            m_previewListView.LargeImageList = new ImageList(new System.ComponentModel.Container());
            m_previewListView.LargeImageList.ImageSize = new Size(72, 72);
            m_previewListView.LargeImageList.ColorDepth = ColorDepth.Depth24Bit;

            // Create the override buttons
            if (m_showOverrideButtons)
            {
                m_overrideOn = new Button();
                m_overrideOff = new Button();

                m_overrideOn.Name = "OverrideOn";
                m_overrideOff.Name = "OverrideOff";
                m_overrideOn.Size = new System.Drawing.Size(ApplyAspectRatio(100, "ASPECT_OVERRIDE_BUTTONS"), 20);
                m_overrideOff.Size = new System.Drawing.Size(ApplyAspectRatio(100, "ASPECT_OVERRIDE_BUTTONS"), 20);

                m_overrideOn.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
                m_overrideOff.FlatStyle = System.Windows.Forms.FlatStyle.Standard;

                m_overrideOn.Location = new System.Drawing.Point(100, 330);
                m_overrideOff.Location = new System.Drawing.Point(100, 355);
                m_overrideOn.Text = GetLocalizedString("OverrideOn");
                m_overrideOff.Text = GetLocalizedString("OverrideOff");
                m_overrideOn.Click += new System.EventHandler(OverrideOnClicked);
                m_overrideOff.Click += new System.EventHandler(OverrideOffClicked);
            }

            // Overall control
            ClientSize = new System.Drawing.Size(m_minimumWindowSize, m_windowHeight);
            Controls.Add(m_paletteLabel);
            Controls.Add(m_paletteCombo);
            Controls.Add(m_previewListView);
            Controls.Add(m_asListBox);
            Controls.Add(m_asLargeIconsBox);
            if (m_showRemoveButton)
            {
                Controls.Add(m_removeBox);
            }
            if (m_showOverrideButtons)
            {
                Controls.Add(m_overrideOn);
                Controls.Add(m_overrideOff);
            }
            BackColor = m_backColor;
            ContextMenu = m_popUpMenu;
            Name = "MaterialForm";
            Text = "Select Material";
            // Miscellaneous events
            Leave += new System.EventHandler(LeaveDropDown);
            Resize += new System.EventHandler(HandleResize);
            ResumeLayout();
        }


        /// <summary>
        /// Retrieves the localized string . if key not found, "XX-key-XX" is returned.
        /// </summary>
        /// <param name="key">The resource key of the string to retrieve.</param>
        private static string GetLocalizedString(string key)
        {
            // The manager is created only once and looks up resources with the base name
            // "LocalizableStrings" in this class's assembly.
            if (null == s_stringResourceManager)
            {
                Assembly assembly = System.Reflection.Assembly.GetAssembly(typeof(MaterialSpecificationControl));
                s_stringResourceManager = new System.Resources.ResourceManager("LocalizableStrings", assembly);
            }
            return GetLocalizedString(s_stringResourceManager, key);
        }

        /// <summary>
        /// A missing key gives a visible marker instead of null, so "Palette" with no entry shows
        /// as "XX-Palette-XX".
        /// </summary>
        private static string GetLocalizedString(System.Resources.ResourceManager resourceManager, string key)
        {
            string value = resourceManager.GetString(key);
            return null != value ? value : string.Format("XX-{0}-XX", key);
        }
	}


    /// <summary>
    /// Creates the popup form through FormManager and acts as its top-level form creator, hosting a
    /// MaterialSpecificationControl and forwarding that control's Finished call as the
    /// MaterialSelected event.
    /// </summary>
    public class MaterialDialog : ITopLevelFormCreator, IMaterialControlUser, IDisposable
    {
        /// <summary>
        /// Return codes for ShowDialog: 32768 when the form manager or form cannot be obtained, and
        /// 0 otherwise.
        /// </summary>
        private const int RETURN_ERROR = 32768;
        private const int RETURN_SUCCESS = 0;

        FormManager m_formManager;

        GuiForm m_form;
        GuiControl m_pickerControl;
        MaterialSpecificationControl m_matEditor;
        /// <summary>
        /// The key passed to GetOrCreateForm, so every MaterialDialog asks for the form under the
        /// same name.
        /// </summary>
        protected string m_formName;
        protected Bentley.MstnPlatformNET.WinForms.Adapter m_adapter;

        /// <summary>
        /// Initial palette and material names, passed to the editor control when ShowDialog builds
        /// it.
        /// </summary>
        string m_palette;
        string m_name;
        bool m_wantOverrideButtons;
        bool m_initialOverrideState;
        bool m_showRemoveButton;


        // IMaterialControlUser implementation:
        public virtual void Finished()
        {
            // Called by the control after removal, override on or override off; the control has
            // already updated its fields.
            ReturnDataToCallback();
        }

        /// <summary>
        /// When the hosted WinForms control becomes visible, the platform form is shown as well.
        /// </summary>
        private void VisibleChangedHandler(object sender, System.EventArgs e)
        {
            if (null != m_form && null != m_form.WinformsControl && m_form.WinformsControl.Visible)
            {
                m_form.Show();
            }
        }

        /// <summary>
        /// Only stores the options; no form or control exists until ShowDialog is called.
        /// </summary>
        public MaterialDialog(string palette, string name, bool wantOverrideButttons, bool initialOverrideState, bool showRemoveButton)
        {
            m_name = name;
            m_palette = palette;
            m_wantOverrideButtons = wantOverrideButttons;
            m_initialOverrideState = initialOverrideState;
            m_showRemoveButton = showRemoveButton;

            m_formName = "_POPUP_MATERIAL_PICKER_";
        }

        /// <summary>
        /// Raised when the user makes a selection; the sender is the MaterialSpecificationControl holding it.
        /// </summary>
        public event EventHandler MaterialSelected;

        /// <summary>
        /// If there are no subscribers, nothing happens. Otherwise the control is the sender, so
        /// handlers read the selection from its properties.
        /// </summary>
        void ReturnDataToCallback()
        {
            if (null != MaterialSelected)
            {
                MaterialSelected(m_matEditor, EventArgs.Empty);
            }
        }


        /// <summary>
        /// Gets or creates the named form with this object as its creator, makes the adapter,
        /// builds the editor control, and sizes the adapter to the control before adding it to the
        /// form.
        /// </summary>
        public int ShowDialog()
        {
            System.Drawing.Color backColor = System.Drawing.SystemColors.Control;
            m_formManager = FormManager.Instance;
            if (null == m_formManager) { return RETURN_ERROR; }

            // Passing this as the creator means the form manager can call CreateTopLevelForm,
            // which returns m_adapter.
            m_form = m_formManager.GetOrCreateForm(m_formName, this, "");
            
            if (null == m_form) { return RETURN_ERROR; }
            m_adapter = new Bentley.MstnPlatformNET.WinForms.Adapter();

            m_pickerControl = new GuiControl();
            if (null == m_pickerControl) { return RETURN_SUCCESS; }

            // Create the editor control
            m_matEditor = new MaterialSpecificationControl(m_name, m_palette, this, true, backColor, m_initialOverrideState, m_wantOverrideButtons, m_showRemoveButton);
            if (null == m_matEditor)
            {
                return RETURN_ERROR;
            }

            // Set the popup dialog size to the editor control size
            m_adapter.Size = m_matEditor.Size;

            m_pickerControl.WinformsControl = m_matEditor;
            m_form.AddControl(m_pickerControl);

            // Added on every successful call, so the handler runs whenever the hosted control's
            // visibility changes.
            m_form.WinformsControl.VisibleChanged += new EventHandler(VisibleChangedHandler);

            return RETURN_SUCCESS;
        }

        // implementations of ITopLevelFormCreator
        #region ITopLevelFormCreator Members

        public virtual Form CreateTopLevelForm(GuiForm form)
        {
            // Returns the adapter created in ShowDialog after attaching it to the popup window for
            // SystemAddIn.Instance.
            m_adapter.AttachToPopupWindow(SystemAddIn.Instance);

            return m_adapter;
        }

        /// <summary>
        /// The popup has no toolbar.
        /// </summary>
        public virtual ToolBar GetToolBarForTopLevelForm(GuiForm form)
        {
            return null;
        }

        /// <summary>
        /// The popup has no main menu.
        /// </summary>
        public virtual MainMenu GetMainMenuForTopLevelForm(GuiForm form)
        {
            return null;
        }

        #endregion

        /// <summary>
        /// If FormManager.Instance is null, nothing is done and m_form is kept. Otherwise the form
        /// is removed, disposed and cleared, so a second call does nothing.
        /// </summary>
        public void DestroyTopLevelForm(bool closeAdapter)
        {
            m_formManager = FormManager.Instance;
            if (null != m_formManager)
            {
                if (null != m_form)
                {
                    if (null != m_form.WinformsControl)
                    {
                        // Only an Adapter hosting the form is detached; any other WinForms control
                        // skips straight to removal.
                        Bentley.MstnPlatformNET.WinForms.Adapter adapter = m_form.WinformsControl as Bentley.MstnPlatformNET.WinForms.Adapter;
                        if (null != adapter)
                        {
                            adapter.DetachFromMicroStation();
                            // only the parent adapter should be closed, not the child.
                            if (closeAdapter)
                            {
                                adapter.Close();
                            }
                        }
                    }
                    // The form is taken out of the manager before it is disposed.
                    m_formManager.RemoveForm(m_form);
                    if (null != m_form)
                    {
                        ((IDisposable)m_form).Dispose();
                    }
                    m_form = null;
                }
            }
        }

        /// <summary>
        /// Does nothing for either value of disposing; the form itself is released by
        /// DestroyTopLevelForm.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Follows the standard dispose pattern: it calls Dispose(true), then stops the runtime
        /// from finalizing this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
