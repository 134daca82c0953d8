using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Mono.Data.Sqlite;

/// <summary>
/// database in a data path; SQLite stands in for the original engine, which has a password:
/// SQLite has none, so the password is kept and not used
/// </summary>
public sealed class Database
{
    private string m_SourceFile;
    private string m_Password;
    private string m_FileName;
    private string m_AccessPath = String.Empty;
    private SqliteConnection m_Connection;
    private SqliteTransaction m_Transaction;

    public Database(string sourceFile, string password, string dataPath)
    {
        m_SourceFile = sourceFile;
        m_Password = password;
        m_FileName = Path.Combine(dataPath, Path.GetFileName(sourceFile.Replace('\\', Path.DirectorySeparatorChar)));
    }

    /// <summary>
    /// false opens and closes the connection for each call
    /// </summary>
    public bool KeepOpen { get; set; }

    /// <summary>
    /// copy the shipped file into the data path when it is missing, open it, and give it an Id
    /// </summary>
    public void Connect()
    {
        if (!File.Exists(m_FileName))
        {
            File.Copy(m_SourceFile, m_FileName);
        }
        Execute("CREATE TABLE IF NOT EXISTS sys_Info (Id TEXT, AccessPath TEXT)", null);
        if (Read("SELECT Id FROM sys_Info", null).Rows.Count == 0)
        {
            var info = new Record();
            info.Set("Id", ColumnRef.FromString(Guid.NewGuid().ToString()));
            Save("sys_Info", info);
        }
    }

    public DatabaseInfo GetInfo()
    {
        return new DatabaseInfo(Read("SELECT Id FROM sys_Info", null).Rows[0]["Id"].ToString());
    }

    /// <summary>
    /// Failed when sys_Info can't be read, PromptRequired when no access path is recorded or its
    /// folder is gone
    /// </summary>
    public ResultCode CheckAccess()
    {
        string accessPath;
        try
        {
            accessPath = Read("SELECT AccessPath FROM sys_Info", null).Rows[0]["AccessPath"].ToString();
        }
        catch (Exception)
        {
            return ResultCode.Failed;
        }
        if (String.IsNullOrEmpty(accessPath) || !Directory.Exists(accessPath))
        {
            return ResultCode.PromptRequired;
        }
        m_AccessPath = accessPath;
        return ResultCode.Success;
    }

    /// <summary>
    /// ask for the access path; empty on cancel
    /// </summary>
    public string RequestAccessPath(IntPtr owner)
    {
        using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
        {
            if (folderBrowserDialog.ShowDialog(Control.FromHandle(owner)) == DialogResult.OK)
            {
                return folderBrowserDialog.SelectedPath;
            }
        }
        return String.Empty;
    }

    /// <summary>
    /// an empty path means the detected one; a path is valid when its folder exists, and a valid
    /// path is recorded
    /// </summary>
    public bool ValidateAccessPath(string accessPath)
    {
        if (String.IsNullOrEmpty(accessPath))
        {
            accessPath = m_AccessPath;
        }
        if (String.IsNullOrEmpty(accessPath) || !Directory.Exists(accessPath))
        {
            return false;
        }
        var info = new Record();
        info.Set("AccessPath", ColumnRef.FromString(accessPath));
        Execute("UPDATE sys_Info SET AccessPath = @p0", info);
        return true;
    }

    public void BeginTransaction()
    {
        m_Transaction = Open().BeginTransaction();
    }

    public void CommitTransaction()
    {
        m_Transaction.Commit();
        m_Transaction = null;
        Release();
    }

    /// <summary>
    /// insert the record
    /// </summary>
    public void Save(string table, Record record)
    {
        var columns = new List<string>();
        var values = new List<string>();
        foreach (var name in record.Keys)
        {
            columns.Add("[" + name + "]");
            values.Add("@p" + values.Count);
        }
        Execute(String.Format("INSERT INTO [{0}] ({1}) VALUES ({2})", table, String.Join(", ", columns), String.Join(", ", values)), record);
    }

    /// <summary>
    /// update the rows of the filter with the record
    /// </summary>
    public void Save(string table, Record record, QueryFilter filter)
    {
        var assignments = new List<string>();
        foreach (var name in record.Keys)
        {
            assignments.Add(String.Format("[{0}] = @p{1}", name, assignments.Count));
        }
        Execute(String.Format("UPDATE [{0}] SET {1} WHERE {2}", table, String.Join(", ", assignments), filter.ToSql()), record);
    }

    public void Delete(string table, QueryFilter filter)
    {
        Execute(String.Format("DELETE FROM [{0}] WHERE {1}", table, filter.ToSql()), null);
    }

    /// <summary>
    /// close the connection; a transaction not committed is rolled back
    /// </summary>
    public void Close()
    {
        if (m_Connection != null)
        {
            m_Connection.Dispose();
            m_Connection = null;
        }
        m_Transaction = null;
    }

    /// <summary>
    /// run a statement whose parameters @p0, @p1... are the record's values in order
    /// </summary>
    internal int Execute(string sql, Record values)
    {
        try
        {
            using (var command = CreateCommand(sql, values))
            {
                return command.ExecuteNonQuery();
            }
        }
        finally
        {
            Release();
        }
    }

    /// <summary>
    /// run a query whose parameters @p0, @p1... are the record's values in order
    /// </summary>
    internal DataTable Read(string sql, Record values)
    {
        try
        {
            using (var command = CreateCommand(sql, values))
            using (var reader = command.ExecuteReader())
            {
                var rows = new DataTable();
                rows.Load(reader);
                return rows;
            }
        }
        finally
        {
            Release();
        }
    }

    private SqliteCommand CreateCommand(string sql, Record values)
    {
        var command = new SqliteCommand(sql, Open(), m_Transaction);
        if (values != null)
        {
            foreach (var value in values.Values)
            {
                command.Parameters.AddWithValue("@p" + command.Parameters.Count, value.Value);
            }
        }
        return command;
    }

    private SqliteConnection Open()
    {
        if (m_Connection == null)
        {
            m_Connection = new SqliteConnection("Data Source=" + m_FileName);
            m_Connection.Open();
        }
        return m_Connection;
    }

    private void Release()
    {
        if (!KeepOpen && m_Transaction == null)
        {
            Close();
        }
    }
}
