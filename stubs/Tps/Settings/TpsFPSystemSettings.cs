// Stand-in for the pendant SDK's system settings (DRAVEVIO.Robotics.Tps.Settings): properties kept in a small plain text file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DRAVEVIO.Robotics.WinCore.TPAppFwkRuntime;

namespace DRAVEVIO.Robotics.Tps.Settings
{
    /// <summary>The user-authorization view levels; "uasview" shows a message for a command the user may not use.</summary>
    public enum UASViewLevelTypes
    {
        uasview
    }

    /// <summary>
    /// Properties (id, attribute) = value, read from the settings file when created and written
    /// back by StoreSettings. The file holds "[id]" lines, each followed by "attribute=value" lines.
    /// </summary>
    public class TpsFPSystemSettings
    {
        /// <summary>The category published after the file was written.</summary>
        public const string FileChangedCategory = "XML_FILE_CHANGED";

        private readonly string _file;
        private readonly Dictionary<string, Dictionary<string, string>> _properties = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>An empty name means TpsFPSystemSettings.txt in the application folder.</summary>
        public TpsFPSystemSettings(string file)
        {
            if (string.IsNullOrEmpty(file))
            {
                file = "TpsFPSystemSettings.txt";
            }
            _file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
            Load();
        }

        /// <summary>The value, or null when the property is not set.</summary>
        public string GetProperty(string id, string attribute)
        {
            Dictionary<string, string> attributes;
            string value;
            if (_properties.TryGetValue(id, out attributes) && attributes.TryGetValue(attribute, out value))
            {
                return value;
            }
            return null;
        }

        public void SetProperty(string id, string attribute, string value)
        {
            Dictionary<string, string> attributes;
            if (!_properties.TryGetValue(id, out attributes))
            {
                attributes = new Dictionary<string, string>();
                _properties.Add(id, attributes);
            }
            attributes[attribute] = value ?? string.Empty;
        }

        /// <summary>Writes the file, then tells the subscribers of XML_FILE_CHANGED.</summary>
        public void StoreSettings()
        {
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, Dictionary<string, string>> section in _properties)
            {
                text.Append('[').Append(section.Key).Append(']').AppendLine();
                foreach (KeyValuePair<string, string> property in section.Value)
                {
                    text.Append(property.Key).Append('=').Append(property.Value).AppendLine();
                }
            }
            File.WriteAllText(_file, text.ToString());
            TafReflector.Publish(this, FileChangedCategory, new TafReflectionMessage(FileChangedCategory));
        }

        private void Load()
        {
            if (!File.Exists(_file))
            {
                return;
            }
            string id = null;
            foreach (string rawLine in File.ReadAllLines(_file))
            {
                string line = rawLine.TrimEnd();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    id = line.Substring(1, line.Length - 2);
                    continue;
                }
                int separator = line.IndexOf('=');
                if (id != null && separator > 0)
                {
                    SetProperty(id, line.Substring(0, separator), line.Substring(separator + 1));
                }
            }
        }
    }
}
