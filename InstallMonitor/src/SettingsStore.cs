using System;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// XML config Helper class
/// </summary>
internal sealed class SettingsStore
{
    /// <summary>
    /// Config rows live in the table; on disk they exist only as encrypted Base64 text, written
    /// whole by Save and read whole by Load.
    /// </summary>
    private string m_ErrorMessage;
    private DataTable m_XmlConfigDataTable;
    private string m_XmlConfigFileName;

    /// <summary>
    /// default ctor
    /// </summary>
    public SettingsStore()
    {
        //set full path to config filename
        SetFilePath(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\insmon\4f894e5b32f0aef67b8a892c87da003f_SysConfig.xml");
        //Create DataTable
        CreateXmlConfigDataTable();
    }

    /// <summary>
    /// get error message
    /// </summary>
    /// <returns></returns>
    public string GetLastError()
    {
        return m_ErrorMessage;
    }

    /// <summary>
    /// set error messabe
    /// </summary>
    /// <param name="errorMessage"></param>
    private void SetErrorMessage(string errorMessage)
    {
        m_ErrorMessage = errorMessage;
    }

    /// <summary>
    /// DataTable that contains config entries
    /// </summary>
    /// <returns></returns>
    public DataTable GetDataTable()
    {
        return m_XmlConfigDataTable;
    }

    /// <summary>
    /// set config Datatble
    /// </summary>
    /// <param name="xmlConfigDataTable"></param>
    public void SetDataTable(DataTable xmlConfigDataTable)
    {
        // A replacement table must have ConfigName and ConfigValue columns, because lookups and
        // SetValue index them by name.
        m_XmlConfigDataTable = xmlConfigDataTable;
    }

    /// <summary>
    /// get config filename
    /// </summary>
    /// <returns></returns>
    public string GetFilePath()
    {
        return m_XmlConfigFileName;
    }

    /// <summary>
    /// set config filename
    /// </summary>
    /// <param name="xmlConfigFileName"></param>
    public void SetFilePath(string xmlConfigFileName)
    {
        m_XmlConfigFileName = xmlConfigFileName;
    }

    /// <summary>
    /// read config entries form config file
    /// <returns>true - success, false - error</returns>
    /// </summary>
    public bool Load()
    {
        var returnCode = false;

        //Check config file exist. if not exists then return true.
        if (!File.Exists(GetFilePath()))
        {
            // A missing file is not an error: the table is left as it is and true is returned.
            returnCode = true;
            return returnCode;
        }

        //Decryption content og config file
        var xmlText = string.Empty;
        if (!DecryptFileContent(GetFilePath(), out xmlText))
        {
            return returnCode;
        }

        //Load Xml data to Data table
        try
        {
            using (var textReader = new StringReader(xmlText))
            {
                // ReadXml adds rows to whatever the table already holds, so loading twice can give
                // repeated names; lookups then see the first.
                GetDataTable().ReadXml(textReader);
                //Return true
                returnCode = true;
            }
        }
        catch (Exception exception)
        {
            SetErrorMessage(exception.Message);
        }

        return returnCode;
    }

    /// <summary>
    /// Write config entries to config file
    /// </summary>
    public bool Save()
    {
        var returnCode = false;
        using (var textWriter = new StringWriter())
        {
            //Save the document to a file.
            try
            {
                // WriteSchema puts the column types into the file, so Load can rebuild typed
                // columns such as the Guid ID.
                GetDataTable().WriteXml(textWriter, XmlWriteMode.WriteSchema);
            }
            catch (Exception exception)
            {
                SetErrorMessage(exception.Message);
                return returnCode;
            }

            //Encryption content of config file
            if (!EncryptFileContent(GetFilePath(), textWriter.ToString()))
            {
                return returnCode;
            };
        }

        //return true
        returnCode = true;
        return returnCode;
    }

    /// <summary>
    /// read config value by name
    /// </summary>
    /// <param name="configName"></param>
    /// <param name="configValue"></param>
    public bool TryGetValue(string configName, out string configValue)
    {
        var returnCode = false;

        // When the name is absent the out value is empty, not null; only the return value tells
        // absent from stored empty.
        configValue = string.Empty;
        var rowConfigs = GetSpecifiedRow(configName);
        if (rowConfigs != null)
        {
            // A DBNull value also comes back as an empty string here.
            configValue = rowConfigs["ConfigValue"].ToString();
            returnCode = true;
        }

        return returnCode;
    }

    /// <summary>
    /// write config value by name
    /// </summary>
    /// <param name="configName"></param>
    /// <param name="configValue"></param>
    public void SetValue(string configName, string configValue)
    {
        var rowConfigs = GetSpecifiedRow(configName);
        if (rowConfigs == null)
        {
            rowConfigs = GetDataTable().NewRow();
            // The ID is only stored; lookups always go by ConfigName.
            rowConfigs["ID"] = Guid.NewGuid();
            rowConfigs["ConfigName"] = configName;
            rowConfigs["ConfigValue"] = configValue;
            rowConfigs["Description"] = string.Empty;
            GetDataTable().Rows.Add(rowConfigs);
        }
        else
        {
            rowConfigs.BeginEdit();
            rowConfigs["ConfigValue"] = configValue;
            // AcceptChanges ends the edit begun above and marks the row unchanged.
            rowConfigs.AcceptChanges();
        }
    }

    /// <summary>
    /// internal get row by name
    /// </summary>
    /// <param name="configName"></param>
    /// <returns></returns>
    private DataRow GetSpecifiedRow(string configName)
    {
        DataRow rowConfigs = null;

        foreach (DataRow dataRow in GetDataTable().Rows)
        {
            // Exact, case-sensitive match; the first row with the name wins.
            if (dataRow["ConfigName"].ToString() == configName)
            {
                rowConfigs = dataRow;
                break;
            }
        }

        return rowConfigs;
    }

    /// <summary>
    /// decrypt content of config file
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="textOut"></param>
    private bool DecryptFileContent(string fileName, out string textOut)
    {
        var returnCode = false;
        textOut = string.Empty;
        Stream fileStream = null;
        var fileEncoding = Encoding.UTF8;
        try
        {
            fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            TextReader sr = new StreamReader(fileStream, fileEncoding);
            var fileEncriptedContent = sr.ReadToEnd();
            fileStream.Close();
            // The trailing newline from WriteLine is whitespace, which FromBase64String skips.
            returnCode = Decryption(fileEncriptedContent, out textOut);
        }
        catch (Exception exception)
        {
            if (fileStream != null)
            {
                fileStream.Close();
            }

            SetErrorMessage(exception.Message);
        }

        return returnCode;
    }

    /// <summary>
    /// decrypt text
    /// </summary>
    /// <param name="textIn"></param>
    /// <param name="textOut"></param>
    bool Decryption(string textIn, out string textOut)
    {
        byte[] xBuff = null;
        TripleDESCryptoServiceProvider triple;
        var returnCode = false;

        // On failure textOut stays null, so callers must check the return value first.
        textOut = null;

        try
        {
            // decode Base64 text
            xBuff = Convert.FromBase64String(textIn);

            // Decrypt
            var xKey = new MD5CryptoServiceProvider().ComputeHash(Encoding.UTF8.GetBytes(m_key));
            triple = new TripleDESCryptoServiceProvider();
            // The key is the 16-byte MD5 hash of m_key; Encryption derives it the same way, and
            // both must stay in step.
            triple.Key = xKey;
            // Mode and the default padding must match Encryption, or the data cannot be read back.
            triple.Mode = CipherMode.ECB;

            var xDecrypt = triple.CreateDecryptor();

            // A wrong key or damaged file usually throws here and ends up in the error message.
            var oBytes = xDecrypt.TransformFinalBlock(xBuff, 0, xBuff.Length);
            textOut = Encoding.UTF8.GetString(oBytes);
            returnCode = true;
        }
        catch (Exception exception)
        {
            SetErrorMessage(exception.Message);
        }

        return returnCode;
    }

    /// <summary>
    /// crypt text
    /// </summary>
    /// <param name="strSource"></param>
    /// <param name="strEncrypt"></param>
    bool Encryption(string strSource, out string strEncrypt)
    {
        byte[] oBytes = null, xBytes;
        TripleDESCryptoServiceProvider triple;
        var returnCode = false;

        strEncrypt = null;

        try
        {
            // code String to Bytes
            oBytes = Encoding.UTF8.GetBytes(strSource);

            // Encrypt
            xBytes = new MD5CryptoServiceProvider().ComputeHash(Encoding.UTF8.GetBytes(m_key));
            triple = new TripleDESCryptoServiceProvider();
            triple.Key = xBytes;
            triple.Mode = CipherMode.ECB;

            var xTransform = triple.CreateEncryptor();

            // Base64 keeps the file as plain text; Decryption expects exactly this form.
            strEncrypt = Convert.ToBase64String(xTransform.TransformFinalBlock(oBytes, 0, oBytes.Length));
            returnCode = true;
        }
        catch (Exception exception)
        {
            SetErrorMessage(exception.Message);
        }

        return returnCode;
    }

    /// <summary>
    /// encrypt content and save to config file
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="TextIn"></param>
    bool EncryptFileContent(string fileName, string TextIn)
    {
        var returnCode = false;
        var fileEncoding = Encoding.UTF8;
        Stream fileStream = null;
        try
        {
            fileStream = new FileStream(fileName, FileMode.Create);
            TextWriter sw = new StreamWriter(fileStream, fileEncoding);
            if (Encryption(TextIn, out var encryptStr))
            {
                sw.WriteLine(encryptStr);
                returnCode = true;
            }

            // Closing the writer flushes its buffer into the stream; the stream Close after it has
            // no further effect.
            sw.Close();
            fileStream.Close();
        }
        catch (Exception exception)
        {
            returnCode = false;
            if (fileStream != null)
            {
                fileStream.Close();
            }

            SetErrorMessage(exception.Message);
        }

        return returnCode;
    }

    /// <summary>
    /// create config DataTable presentation
    /// </summary>
    void CreateXmlConfigDataTable()
    {
        // These column names must match the ones used by the lookups and the schema saved with the
        // file.
        SetDataTable(new DataTable("Configs"));
        GetDataTable().Columns.Add("ID", typeof(Guid));
        GetDataTable().Columns.Add("ConfigName", typeof(string));
        GetDataTable().Columns.Add("ConfigValue", typeof(string));
        GetDataTable().Columns.Add("Description", typeof(string));
    }

    /// <summary>
    /// Changing this value makes files written with the old value unreadable; Load then returns
    /// false.
    /// </summary>
    private static string m_key = "B1D07932-CD70-4560-B3C4-B17A219E239A";
}
