using System;
using System.IO;

/// <summary>
/// reads values from an INI file
/// </summary>
internal sealed class IniFile
{
    private string m_FileName;

    public IniFile(string fileName)
    {
        m_FileName = fileName;
    }

    /// <summary>
    /// read a value; section and key ignore case, the value is trimmed, and a missing file,
    /// section or key gives the default
    /// </summary>
    public string ReadValue(string section, string key, string defaultValue)
    {
        if (!File.Exists(m_FileName))
        {
            return defaultValue;
        }

        var inSection = false;
        foreach (var fileLine in File.ReadAllLines(m_FileName))
        {
            var line = fileLine.Trim();
            var equals = line.IndexOf('=');
            if (line.StartsWith("[") && line.EndsWith("]"))
            {
                inSection = String.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
            }
            else if (inSection && equals > 0 && String.Equals(line.Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
            {
                return line.Substring(equals + 1).Trim();
            }
        }

        return defaultValue;
    }
}
