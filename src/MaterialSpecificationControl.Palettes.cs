using System;
using System.Globalization;
using System.Windows.Forms;
using Bentley.UI.Controls.WinForms;

namespace Bentley.MstnPlatformNET.MaterialControl
{
    public partial class MaterialSpecificationControl
    {
        // The value scaled by the number that the named configuration variable holds, else the value unchanged
        private static int ApplyAspectRatio(int value, string variableName)
        {
            double aspectRatio;
            string setting = Environment.GetEnvironmentVariable(variableName);
            // Invariant culture, so "1.5" parses the same in every locale; an unset variable fails
            // the parse and leaves the value.
            if (double.TryParse(setting, NumberStyles.Float, CultureInfo.InvariantCulture, out aspectRatio))
            {
                // Truncates: 150 with "2" gives 300, 75 with "1.5" gives 112.
                return (int)(value * aspectRatio);
            }
            return value;
        }

        // Fill the palette combo with the user's palettes: the internal palette and a separator first, when asked for
        private void CreatePaletteList()
        {
            m_paletteCombo.DisplayMember = "Name";
            MaterialPalette internalPalette = m_showInternals ? MaterialPalette.GetInternalPalette() : null;
            if (null != internalPalette)
            {
                // The internal palette and its separator take indices 0 and 1, ahead of the file
                // palettes.
                m_paletteCombo.Items.Add(internalPalette);
                m_paletteCombo.Items.Add(new SeparatorListBoxItem());
            }
            foreach (MaterialPalette palette in MaterialPalette.GetFilePalettes())
            {
                m_paletteCombo.Items.Add(palette);
            }
        }

        // Show the selected palette's materials with their previews, and select the current material
        private void SynchronizeComboButtons()
        {
            MaterialPalette palette = (MaterialPalette)m_paletteCombo.SelectedItem;
            s_lastSelectedPalette = palette.Name;

            ImageList previews = m_previewListView.LargeImageList;
            m_previewListView.BeginUpdate();
            m_previewListView.Items.Clear();
            // Cleared with the items, so each image index, Count - 1 when added, matches its item.
            previews.Images.Clear();
            foreach (string material in palette.MaterialNames)
            {
                previews.Images.Add(palette.GetPreview(material, previews.ImageSize));
                ListViewItem item = m_previewListView.Items.Add(material, previews.Images.Count - 1);
                item.Selected = material == m_materialName;
            }
            m_previewListView.EndUpdate();
        }

        // A material was clicked: take it and its palette, then send the notification message
        private void PreviewListViewSelectionChanged(object sender, EventArgs e)
        {
            // A click that selects nothing changes no choice and sends no notification.
            if (0 == m_previewListView.SelectedItems.Count)
            {
                return;
            }
            MaterialPalette palette = (MaterialPalette)m_paletteCombo.SelectedItem;
            m_materialName = m_previewListView.SelectedItems[0].Text;
            m_paletteName = palette.Name;
            m_paletteFile = palette.File;
            m_paletteType = palette.Type;

            // Called last, so the user reads all four new fields.
            m_controlUser.Finished();
        }
    }
}
