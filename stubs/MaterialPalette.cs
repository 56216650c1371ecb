// Stand-in for MicroStation's material palettes: the palettes are the *.pal files in the folders that MS_MATERIAL
// lists (separated by ';'), one material name a non-empty line; the active design file's own (internal) palette is
// the file that MS_DESIGNPALETTE names. A material's preview is a blank placeholder: the renderer is not rebuilt.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace Bentley.MstnPlatformNET
{
    /// <summary>A named list of materials.</summary>
    public class MaterialPalette
    {
        /// <summary>The type of the active design file's own palette.</summary>
        public const int INTERNAL_PALETTE = 0;
        /// <summary>The type of a palette file.</summary>
        public const int FILE_PALETTE = 1;

        private MaterialPalette(string path, int type)
        {
            Name = Path.GetFileNameWithoutExtension(path);
            File = INTERNAL_PALETTE == type ? string.Empty : path;
            Type = type;
            List<string> names = new List<string>();
            foreach (string line in System.IO.File.ReadAllLines(path))
            {
                string name = line.Trim();
                if (0 != name.Length)
                {
                    names.Add(name);
                }
            }
            MaterialNames = names.ToArray();
        }

        /// <summary>The palette's name: its file's name without the extension.</summary>
        public string Name { get; private set; }
        /// <summary>The palette's file; empty for the internal palette, which lives in the design file.</summary>
        public string File { get; private set; }
        /// <summary>INTERNAL_PALETTE or FILE_PALETTE.</summary>
        public int Type { get; private set; }
        /// <summary>The names of the palette's materials.</summary>
        public string[] MaterialNames { get; private set; }

        /// <summary>The active design file's palette, or null when it has none.</summary>
        public static MaterialPalette GetInternalPalette()
        {
            string path = Environment.GetEnvironmentVariable("MS_DESIGNPALETTE");
            return System.IO.File.Exists(path) ? new MaterialPalette(path, INTERNAL_PALETTE) : null;
        }

        /// <summary>The palette files in the folders that MS_MATERIAL lists, in order.</summary>
        public static List<MaterialPalette> GetFilePalettes()
        {
            List<MaterialPalette> palettes = new List<MaterialPalette>();
            string folders = Environment.GetEnvironmentVariable("MS_MATERIAL") ?? string.Empty;
            foreach (string folder in folders.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (Directory.Exists(folder))
                {
                    string[] files = Directory.GetFiles(folder, "*.pal");
                    Array.Sort(files, StringComparer.OrdinalIgnoreCase);
                    foreach (string file in files)
                    {
                        palettes.Add(new MaterialPalette(file, FILE_PALETTE));
                    }
                }
            }
            return palettes;
        }

        /// <summary>A preview of the material at the asked size.</summary>
        public Bitmap GetPreview(string material, Size size)
        {
            return new Bitmap(size.Width, size.Height);
        }
    }
}
