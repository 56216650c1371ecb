/*
 * Checks the material control and its dialog through what a user does, on two palette files and a
 * design palette written to a fresh temporary folder that MS_MATERIAL and MS_DESIGNPALETTE point
 * at. The test class is also the control's user, so every Finished call bumps a counter the tests
 * check. Child controls are found by name, and clicks are raised through the protected Control
 * methods. Each test gets its own instance, so each gets its own folder and a zero count, and
 * Dispose deletes the folder.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Bentley.MstnPlatformNET.MaterialControl;
using Xunit;

// What a user does with the control and the dialog, on palettes made in a temporary folder.
public class MaterialControlTests : IMaterialControlUser, IDisposable
{
    /// <summary>
    /// Bumped by each Finished call the control makes; the tests check it to count completed
    /// selections.
    /// </summary>
    int m_finished;
    /// <summary>
    /// A random name, so each test reads only the palettes it writes.
    /// </summary>
    string m_folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    void IMaterialControlUser.Finished() { m_finished++; }

    public MaterialControlTests()
    {
        Directory.CreateDirectory(m_folder);
        // The blank line is trimmed away, so Woods holds just Oak and Pine.
        File.WriteAllText(Path.Combine(m_folder, "Woods.pal"), "Oak\n\nPine\n");
        File.WriteAllText(Path.Combine(m_folder, "Metals.pal"), "Steel\nBrass\n");
        // Not a *.pal file, so it is never listed as a file palette; it is read only as the
        // internal palette, named Design after the file.
        File.WriteAllText(Path.Combine(m_folder, "Design.dgn"), "Glass\n");
        // The second folder does not exist and is skipped; the palettes found are sorted by name,
        // so Metals comes before Woods.
        Environment.SetEnvironmentVariable("MS_MATERIAL", m_folder + ";" + Path.Combine(m_folder, "none"));
        Environment.SetEnvironmentVariable("MS_DESIGNPALETTE", Path.Combine(m_folder, "Design.dgn"));
    }

    public void Dispose()
    {
        Directory.Delete(m_folder, true);
    }

    /// <summary>
    /// Searches only direct children by Name and gives null when none matches, which the button
    /// checks rely on.
    /// </summary>
    static Control Part(Control control, string name)
    {
        return control.Controls[name];
    }

    // Raise a control's event as Windows Forms does, e.g. Raise(button, "OnClick")
    static void Raise(Control control, string method)
    {
        // The On... methods are protected, so reflection calls them to fire the control's handlers
        // as a real click or leave would.
        typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
    }

    // Show the control in a window, as its host does: a list view selects only once it has a window
    static Form Show(Control control)
    {
        Form form = new Form();
        form.Controls.Add(control);
        form.Show();
        return form;
    }

    static string[] Materials(Control control)
    {
        // Item texts in list order.
        return ((ListView)Part(control, "PreviewListView")).Items.Cast<ListViewItem>().Select(item => item.Text).ToArray();
    }

    [Fact]
    public void EveryConstructorListsThePalettesAndShowsItsButtons()
    {
        // each constructor, with whether it lists the internal palette, shows the override buttons and the remove button
        Tuple<MaterialSpecificationControl, bool, bool, bool>[] made = {
            Tuple.Create(new MaterialSpecificationControl("Oak", "Woods", this, true, Color.White, false, true, false), true, true, false),
            Tuple.Create(new MaterialSpecificationControl(this, true, false, Color.White), true, true, true),
            Tuple.Create(new MaterialSpecificationControl("Oak", "", this, false, Color.White, false), false, true, true),
            Tuple.Create(new MaterialSpecificationControl("Oak", null, this, true, Color.White), true, false, true),
            Tuple.Create(new MaterialSpecificationControl("Oak", "Woods", this, false), false, false, true),
            Tuple.Create(new MaterialSpecificationControl("Oak", "Woods", this), false, false, true),
            Tuple.Create(new MaterialSpecificationControl(this), false, false, true),
        };
        foreach (Tuple<MaterialSpecificationControl, bool, bool, bool> control in made)
        {
            ComboBox combo = (ComboBox)Part(control.Item1, "PaletteCombo");
            // GetItemText shows each palette's Name and the separator's line of box characters.
            string[] palettes = combo.Items.Cast<object>().Select(combo.GetItemText).ToArray();
            // The separator has no letters, so this filter leaves only the palette names.
            Assert.Equal(control.Item2 ? new[] { "Design", "Metals", "Woods" } : new[] { "Metals", "Woods" }, palettes.Where(name => name.All(char.IsLetter)));
            // Four items with the internal palette (Design, separator, Metals, Woods), two
            // without.
            Assert.Equal(control.Item2 ? 4 : 2, palettes.Length);
            // Rows given an empty, null or no palette name still expect Woods, which the first row
            // selects just before them.
            Assert.Equal("Woods", combo.Text);
            Assert.Equal("Palette:", Part(control.Item1, "PaletteLabel").Text);
            // A control without override buttons has no such children, so Part gives null here.
            Assert.Equal(control.Item3 ? "Override On" : null, Part(control.Item1, "OverrideOn")?.Text);
            Assert.Equal(control.Item3 ? "Override Off" : null, Part(control.Item1, "OverrideOff")?.Text);
            Assert.Equal(control.Item4, null != Part(control.Item1, "Remove"));
        }
    }

    [Fact]
    public void HarmlessMistakesAreLeftAlone()
    {
        // Plastics is not a listed palette, and the first item, Design, is shown instead.
        MaterialSpecificationControl control = new MaterialSpecificationControl("Oak", "Plastics", this, true, Color.White);
        ComboBox combo = (ComboBox)Part(control, "PaletteCombo");
        Assert.Equal("Design", combo.Text);
        // Choosing the separator leaves the internal palette's materials in the list.
        combo.SelectedIndex = 1;    // the separator
        Assert.Equal(new[] { "Glass" }, Materials(control));
        // The control has no window, so nothing is selected, and the handler returns before
        // calling Finished.
        Raise(Part(control, "PreviewListView"), "OnClick");    // on no material
        Assert.Equal(0, m_finished);

        // With no folders listed there are no file palettes, and this constructor leaves out the
        // internal palette, so the combo is empty.
        Environment.SetEnvironmentVariable("MS_MATERIAL", null);
        Assert.Empty(((ComboBox)Part(new MaterialSpecificationControl(this), "PaletteCombo")).Items);
    }

    [Fact]
    public void ChoosingAPaletteShowsItsMaterials()
    {
        // Brass is not in Woods, so the list opens on Oak and Pine with nothing selected.
        MaterialSpecificationControl control = new MaterialSpecificationControl("Brass", "Woods", this);
        Show(control);
        ListView list = (ListView)Part(control, "PreviewListView");
        Assert.Equal(new[] { "Oak", "Pine" }, Materials(control));
        ((ComboBox)Part(control, "PaletteCombo")).SelectedIndex = 0;
        Assert.Equal(new[] { "Steel", "Brass" }, Materials(control));
        // The image list is cleared and refilled with one preview per material.
        Assert.Equal(2, list.LargeImageList.Images.Count);
        // Brass gets the index of the preview just added before it: Images.Count - 1 = 1.
        Assert.Equal(1, list.Items[1].ImageIndex);
        // An item is selected when its name equals the control's material, and selection needs the
        // window that Show gave.
        Assert.Equal(new[] { "Brass" }, list.SelectedItems.Cast<ListViewItem>().Select(item => item.Text));
    }

    [Fact]
    public void ClickingAMaterialTakesItAndItsPalette()
    {
        // Items are Design, separator, Metals and Woods, and Metals is selected.
        MaterialSpecificationControl control = new MaterialSpecificationControl(null, "Metals", this, true, Color.White);
        Show(control);
        ListView list = (ListView)Part(control, "PreviewListView");
        list.Items[1].Selected = true;
        Raise(list, "OnClick");
        // Brass is at index 1, the file is the full path of Metals.pal, and the type is
        // FILE_PALETTE, 1.
        Assert.Equal(new object[] { 1, "Brass", "Metals", Path.Combine(m_folder, "Metals.pal"), 1 },
            new object[] { m_finished, control.MaterialName, control.PaletteName, control.PaletteFile, control.PaletteType });

        ((ComboBox)Part(control, "PaletteCombo")).SelectedIndex = 0;    // the internal palette lives in the design file
        list.Items[0].Selected = true;
        Raise(list, "OnClick");
        // INTERNAL_PALETTE is 0 and its file is empty.
        Assert.Equal(new object[] { 2, "Glass", "Design", "", 0 },
            new object[] { m_finished, control.MaterialName, control.PaletteName, control.PaletteFile, control.PaletteType });
    }

    [Fact]
    public void RemoveClearsTheMaterialAndPalette()
    {
        MaterialSpecificationControl control = new MaterialSpecificationControl("Oak", "Woods", this);
        // Works without a window: Finished is called once and both names are cleared.
        Raise(Part(control, "Remove"), "OnClick");
        Assert.Equal(new object[] { 1, "", "" }, new object[] { m_finished, control.MaterialName, control.PaletteName });
    }

    [Fact]
    public void OverrideButtonsSetTheOverride()
    {
        MaterialSpecificationControl control = new MaterialSpecificationControl("Oak", "Woods", this, false, Color.White, false);
        // Both start false.
        Assert.False(control.Override || control.OverrideButtonClicked);
        Raise(Part(control, "OverrideOn"), "OnClick");
        // On sets both the override and the clicked flag and calls Finished.
        Assert.True(control.Override && control.OverrideButtonClicked);
        Raise(Part(control, "OverrideOff"), "OnClick");
        Assert.False(control.Override);
        // One Finished per override button.
        Assert.Equal(2, m_finished);
    }

    [Fact]
    public void TheViewBoxesSwitchTheViewAndTheNextControlOpensInIt()
    {
        MaterialSpecificationControl control = new MaterialSpecificationControl(this);
        ListView list = (ListView)Part(control, "PreviewListView");
        Raise(Part(control, "AsList"), "OnClick");
        Assert.Equal(View.List, list.View);
        // A control made afterwards opens in the view last chosen.
        Assert.Equal(View.List, ((ListView)Part(new MaterialSpecificationControl(this), "PreviewListView")).View);

        control.ContextMenu.MenuItems[0].PerformClick();    // Large Icons
        Assert.Equal(View.LargeIcon, list.View);
        // Item 0 is Large Icons and item 1 is List; only the current view's item is checked.
        Assert.Equal(new[] { true, false }, control.ContextMenu.MenuItems.Cast<MenuItem>().Select(item => item.Checked));
        control.ContextMenu.MenuItems[1].PerformClick();    // List
        Assert.Equal(View.List, list.View);

        Raise(Part(control, "AsLargeIconsBox"), "OnClick");
        Assert.Equal(View.LargeIcon, list.View);
        Assert.Equal(View.LargeIcon, ((ListView)Part(new MaterialSpecificationControl(this), "PreviewListView")).View);
    }

    [Fact]
    public void ResizingSnapsToWholeColumnsAndLeavingClearsTheLists()
    {
        MaterialSpecificationControl control = new MaterialSpecificationControl(null, "Woods", this);
        Assert.Equal(377, control.Width);    // three columns of (36 - 16) * 2 + 75, the scroll bar and the borders
        // 552 is four columns (492) plus 60, less than a fifth column's 115, so the extra 60 is
        // dropped.
        control.Width = 377 + 115 + 60;
        Assert.Equal(377 + 115, control.Width);
        // Narrower than three columns snaps back up to three: 377.
        control.Width = 300;
        Assert.Equal(377, control.Width);

        // Leaving the control empties the palette combo, the list and its previews.
        Raise(control, "OnLeave");
        ListView list = (ListView)Part(control, "PreviewListView");
        Assert.Empty(((ComboBox)Part(control, "PaletteCombo")).Items);
        Assert.Empty(list.Items);
        Assert.Empty(list.LargeImageList.Images);
    }

    [Fact]
    public void TheAspectRatioVariablesWidenWhatTheyName()
    {
        // A row scale of 2 and a button scale of 1.5; the values are parsed with the invariant
        // culture, so 1.5 reads the same in any locale.
        Environment.SetEnvironmentVariable("ASPECT_OVERRIDE_MATERIAL_CONTROL_TOPROW", "2");
        Environment.SetEnvironmentVariable("ASPECT_OVERRIDE_BUTTONS", "1.5");
        try
        {
            MaterialSpecificationControl control = new MaterialSpecificationControl("Oak", "Woods", this, false, Color.White, false);
            // Each 115-pixel column doubles to 230, and the scroll bar and borders stay 32 (17 + 7
            // + 8). A 300 combo means 150 unscaled, and a 150 button means 100.
            Assert.Equal(new[] { 230 * 3 + 17 + 7 + 8, 300, 150 }, new[] { control.Width, Part(control, "PaletteCombo").Width, Part(control, "OverrideOn").Width });
        }
        finally
        {
            // The variables are process-wide, so they are cleared for the controls of later tests.
            Environment.SetEnvironmentVariable("ASPECT_OVERRIDE_MATERIAL_CONTROL_TOPROW", null);
            Environment.SetEnvironmentVariable("ASPECT_OVERRIDE_BUTTONS", null);
        }
    }

    class Dialog : MaterialDialog
    {
        public Dialog() : base("Metals", null, true, false, true) { }
        /// <summary>
        /// Exposes the dialog's m_adapter, which holds the popup form.
        /// </summary>
        public Form Adapter { get { return m_adapter; } }
    }

    [Fact]
    public void TheDialogPopsUpTheControlAndHandsBackThePick()
    {
        Dialog dialog = new Dialog();
        MaterialSpecificationControl picked = null;
        dialog.MaterialSelected += (sender, e) => picked = (MaterialSpecificationControl)sender;
        // 0 means the popup was made; Program treats anything else as failure.
        Assert.Equal(0, dialog.ShowDialog());
        Application.DoEvents();    // the host's message loop shows the popup
        Assert.True(dialog.Adapter.Visible);
        MaterialSpecificationControl control = (MaterialSpecificationControl)dialog.Adapter.Controls[0];
        // The popup fits the control exactly.
        Assert.Equal(control.Size, dialog.Adapter.Size);
        ListView list = (ListView)Part(control, "PreviewListView");
        list.Items[1].Selected = true;
        Raise(list, "OnClick");
        // The event's sender is the control itself, holding the pick.
        Assert.Equal(new object[] { "Brass", "Metals", 1 }, new object[] { picked.MaterialName, picked.PaletteName, picked.PaletteType });

        dialog.DestroyTopLevelForm(true);
        Assert.True(dialog.Adapter.IsDisposed);
        // After the form is destroyed, showing again builds a new form holding a control.
        Assert.Equal(0, dialog.ShowDialog());    // the form is made anew
        Assert.NotEmpty(dialog.Adapter.Controls);
        // Destroyed again, so no window outlives the test.
        dialog.DestroyTopLevelForm(true);
    }
}
