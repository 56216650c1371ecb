using System;
using System.IO;

namespace Bentley.MstnPlatformNET.MaterialControl
{
    /// <summary>
    /// The user's choices in the material control, kept for the user's next control
    /// in a small file in the user's application-data folder.
    /// </summary>
    internal class MaterialControlState
    {
        private static readonly string s_stateFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Bentley", "MaterialControl.state");

        /// <summary>
        /// Load the user's saved state; nothing saved shows large icons.
        /// </summary>
        public MaterialControlState()
        {
            int displayAsListView;
            // A missing file, or contents that are not an integer, leave the default 0, large
            // icons.
            if (File.Exists(s_stateFile) && int.TryParse(File.ReadAllText(s_stateFile), out displayAsListView))
            {
                DisplayAsListView = displayAsListView;
            }
        }

        /// <summary>
        /// Nonzero when the materials are shown as a list, zero for large icons.
        /// </summary>
        public int DisplayAsListView { get; set; }

        /// <summary>
        /// Keep the state for the user's next control.
        /// </summary>
        public void Save()
        {
            // The Bentley folder may not exist yet; CreateDirectory does nothing when it does, and
            // WriteAllText would throw without it.
            Directory.CreateDirectory(Path.GetDirectoryName(s_stateFile));
            File.WriteAllText(s_stateFile, DisplayAsListView.ToString());
        }
    }
}
