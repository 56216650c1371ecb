using System;
using System.IO;
using System.Windows.Forms;
using Bentley.MstnPlatformNET.MaterialControl;
using Xunit;

public class MaterialControlTests : IMaterialControlUser
{
    int m_finished;
    public void Finished() { m_finished++; }

    [Fact]
    public void Probe()
    {
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "Woods.pal"), "Oak\n\nPine\n");
        File.WriteAllText(Path.Combine(folder, "Metals.pal"), "Steel\nBrass\n");
        Environment.SetEnvironmentVariable("MS_MATERIAL", folder);
        var c = new MaterialSpecificationControl("Pine", "Woods", this, true, System.Drawing.Color.White, false, true, true);
        ComboBox combo = (ComboBox)c.Controls["PaletteCombo"];
        ListView list = (ListView)c.Controls["PreviewListView"];
        Assert.Equal("Woods", combo.Text);
        Assert.Equal(2, list.Items.Count);
        Assert.Equal("Palette:", c.Controls["PaletteLabel"].Text);
        Assert.Equal(375, c.Width);
    }
}
