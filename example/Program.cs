using System;
using System.Windows.Forms;
using Bentley.MstnPlatformNET.MaterialControl;

// Does the host's part: pops the material picker up, prints the pick as one line, closes the picker and ends.
static class Program
{
    [STAThread]
    static int Main(string[] args)
    {
        MaterialDialog dialog = new MaterialDialog(args.Length > 0 ? args[0] : string.Empty, string.Empty, true, false, true);
        dialog.MaterialSelected += delegate (object sender, EventArgs e)
        {
            MaterialSpecificationControl pick = (MaterialSpecificationControl)sender;
            Console.WriteLine("material: {0}, palette: {1}, file: {2}, type: {3}, override: {4}, override button clicked: {5}",
                pick.MaterialName, pick.PaletteName, pick.PaletteFile, pick.PaletteType, pick.Override, pick.OverrideButtonClicked);
            dialog.DestroyTopLevelForm(true);
            Application.ExitThread();
        };
        // Nonzero means the picker did not come up; nothing could then call ExitThread, so skip
        // the loop and exit with 1.
        if (0 != dialog.ShowDialog())
        {
            return 1;
        }
        // Returns only when the selection handler calls ExitThread.
        Application.Run();
        return 0;
    }
}
