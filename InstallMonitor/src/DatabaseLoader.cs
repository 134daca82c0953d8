/*
 * Stores the shipped database file, its password and a data path, and builds a Database from them.
 * Initialize and SetDataPath must come before Open, which passes the fields as they stand.
 */
using System;
using System.IO;

/// <summary>
/// opens the database of a data path from the shipped database file
/// </summary>
public sealed class DatabaseLoader
{
    private string m_DatabaseFile;
    private string m_Password;
    private string m_DataPath;

    public void Initialize(string databaseFile, string password)
    {
        // Checking here makes a missing file fail at once, before any Database is built.
        if (!File.Exists(databaseFile))
        {
            throw new FileNotFoundException(String.Format("The database file ({0}) was not found.", databaseFile), databaseFile);
        }
        m_DatabaseFile = databaseFile;
        m_Password = password;
    }

    public void SetDataPath(string path)
    {
        m_DataPath = path;
    }

    public Database Open()
    {
        return new Database(m_DatabaseFile, m_Password, m_DataPath);
    }
}
