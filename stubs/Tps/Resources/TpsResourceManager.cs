// Stand-in for the pendant SDK's resource manager (DRAVEVIO.Robotics.Tps.Resources): texts from Texts.txt and images from Images/ beside the calling assembly.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace DRAVEVIO.Robotics.Tps.Resources
{
    /// <summary>
    /// Reads the texts and images that ship beside the assembly that created the manager:
    /// Texts.txt (one KEY=English text a line, "\n" in a text is a line break) and the files in Images/.
    /// </summary>
    public class TpsResourceManager
    {
        private static readonly Dictionary<string, Dictionary<string, string>> _textsByDirectory =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        private readonly string _directory;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TpsResourceManager()
        {
            _directory = DirectoryOf(Assembly.GetCallingAssembly());
        }

        /// <summary>The text for the key, or the key itself when Texts.txt has none.</summary>
        public string GetString(string key)
        {
            if (key == null)
            {
                return string.Empty;
            }
            string text;
            return Texts().TryGetValue(key, out text) ? text : key;
        }

        /// <summary>A new copy of Images/&lt;fileName&gt;; FileNotFoundException when it is missing.</summary>
        public Image GetImage(string fileName)
        {
            string path = Path.Combine(Path.Combine(_directory, "Images"), fileName);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("Image not found: " + path, path);
            }
            using (MemoryStream stream = new MemoryStream(File.ReadAllBytes(path)))
            using (Image image = Image.FromStream(stream))
            {
                return new Bitmap(image);
            }
        }

        private Dictionary<string, string> Texts()
        {
            lock (_textsByDirectory)
            {
                Dictionary<string, string> texts;
                if (!_textsByDirectory.TryGetValue(_directory, out texts))
                {
                    texts = Load(Path.Combine(_directory, "Texts.txt"));
                    _textsByDirectory.Add(_directory, texts);
                }
                return texts;
            }
        }

        private static Dictionary<string, string> Load(string file)
        {
            Dictionary<string, string> texts = new Dictionary<string, string>();
            if (!File.Exists(file))
            {
                return texts;
            }
            foreach (string line in File.ReadAllLines(file))
            {
                int separator = line.IndexOf('=');
                if (separator <= 0)
                {
                    continue;
                }
                string key = line.Substring(0, separator).Trim();
                texts[key] = line.Substring(separator + 1).Replace("\\n", "\n");
            }
            return texts;
        }

        /// <summary>The folder the assembly was loaded from (its original place, also under shadow copying).</summary>
        private static string DirectoryOf(Assembly assembly)
        {
            try
            {
                string codeBase = assembly.CodeBase;
                if (!string.IsNullOrEmpty(codeBase))
                {
                    Uri uri = new Uri(codeBase);
                    if (uri.IsFile)
                    {
                        return Path.GetDirectoryName(uri.LocalPath);
                    }
                }
                if (!string.IsNullOrEmpty(assembly.Location))
                {
                    return Path.GetDirectoryName(assembly.Location);
                }
            }
            catch (NotSupportedException)
            {
                // A dynamic assembly has no file; the application folder is used instead.
            }
            return AppDomain.CurrentDomain.BaseDirectory;
        }
    }
}
