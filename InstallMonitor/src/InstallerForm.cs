/*
 * Runs a small wizard window that checks a web files folder, opens the database named in that
 * folder's adminhome.asp, and writes records built from the FTS.cfg file beside the program into
 * that database. Form load picks the starting page: with a command-line argument the path comes
 * from that argument and pTmr starts the run after four seconds; otherwise the user enters a path
 * and presses Next. RunInstall validates the folder, opens the database and resolves the access
 * path. It then calls LoadDefinitions before UpdateRecords, because UpdateRecords reads the
 * definitions table that LoadDefinitions fills. The checked failures return the wizard to the path
 * page or the access page, while success opens an optional start page and closes without the exit
 * prompt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

/// <summary>
/// Steps through three pages of a tab control. The pages change only through ShowPage calls in this
/// class.
/// </summary>
internal sealed class InstallerForm : Form
{
    #region << dll import>>
    /// <summary>
    /// These Win32 imports are used in this class only by BringWindowForward, which pulls a
    /// minimized form back to the front.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "SystemParametersInfo")]
    public static extern bool SystemParametersInfo(uint uiAction, uint uiParam, uint pvParam, uint fWinIni);
    [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
    public static extern bool SetForegroundWindow(IntPtr hWnd);
    [DllImport("User32.dll", EntryPoint = "ShowWindowAsync")]
    private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);
    #endregion
    #region << class properties >>
    /// <summary>
    /// True when the process was started with at least one argument after the program path. In that
    /// case the first argument is the web files path and the run starts without the user pressing
    /// Next.
    /// </summary>
    private Boolean isCmd;
    /// <summary>
    /// Collects every character typed while the access path box is hidden, so that Form1_KeyPress
    /// can search it for the unlock sequence.
    /// </summary>
    private String keyBuffer = String.Empty;
    /// <summary>
    /// Rebuilt by each LoadDefinitions call with one row per numbered DocType key, and read by
    /// UpdateRecords in the same run.
    /// </summary>
    private DataTable definitions;
    /// <summary>
    /// While this is true, any close asks the user to confirm. RunInstall clears it just before
    /// closing after a successful update.
    /// </summary>
    private Boolean confirmClose = true;
    /// <summary>
    /// Package version parsed from siteadmin.asp in RunInstall.
    /// </summary>
    private decimal upVer;
    /// <summary>
    /// Relative file name of a page to open after success, read from FTS.cfg by LoadDefinitions.
    /// When it is empty, nothing is launched.
    /// </summary>
    private String strStartPage = String.Empty;
    #endregion
    #region << controls >>
    private IContainer components;
    private WizardTabControl TabControl1;
    private TabPage Page1;
    private Label lblIntro;
    private PictureBox picIntro;
    private TabPage Page3;
    private TabPage Page4;
    private Label lblPath;
    /// <summary>
    /// Path entry with a browse button. Its text is the web files folder that RunInstall checks.
    /// </summary>
    private PathPicker pTxt;
    private Button btnCancel;
    private Button btnNext;
    /// <summary>
    /// Timer set to 2000 ms and started when the form is shown. Its first tick stops it and brings
    /// the window forward.
    /// </summary>
    private Timer cTmr;
    /// <summary>
    /// Timer set to 4000 ms and used only in command-line mode, where it starts RunInstall without
    /// user input.
    /// </summary>
    private Timer pTmr;
    private Label lblWorking;
    private PictureBox picWorking;
    private Label lblSummaryTitle;
    private Button btnExit;
    private Button btnRetry;
    private Label lblSummary;
    private PictureBox picSummary;
    private Label lblAccessPath;
    /// <summary>
    /// Hidden until the unlock sequence is typed. Once it is visible, Retry passes its text to
    /// RunInstall as the access path.
    /// </summary>
    private TextBox txtAccessPath;
    #endregion
    public InstallerForm()
    {
        InitializeComponent();
    }
    #region << startup >>
    /// <summary>
    /// Returns the program's base folder with a trailing separator, so callers can append a file
    /// name directly.
    /// </summary>
    public string GetAppDirectory()
    {
        return AppendSlash(AppDomain.CurrentDomain.BaseDirectory);
    }
    /// <summary>
    /// Chooses the start page. In command-line mode it shows the working page and leaves pTmr to
    /// call RunInstall after four seconds; otherwise it fills the path box with the saved project
    /// path. It returns true in both branches.
    /// </summary>
    private bool InitializeStartup()
    {
        isCmd = System.Environment.GetCommandLineArgs().Length > 1;
        if (isCmd == true)
        {
            TabControl1.ShowPage(Page3);
            pTxt.SetPath(System.Environment.GetCommandLineArgs()[1]);
            pTmr.Enabled = true;
        }
        else
        {
            pTxt.SetPath(ReadProjectPath());
            TabControl1.ShowPage(Page1);
        }

        return true;
    }
    /// <summary>
    /// Looks for the tool's settings file in four places, in order, and reads the project path from
    /// it. The fourth candidate is taken without its own check, and the File.Exists test below
    /// decides whether it is used. The Web section's Project value is preferred, and the WA section
    /// is read only when that value is empty. With no file or no value, the result is empty.
    /// </summary>
    private String ReadProjectPath()
    {
        String projectPath = String.Empty;
        String pn = String.Format("{0}\\SA\\Tools\\WA\\Tools\\IEA.exe", AppendSlash(Environment.GetEnvironmentVariable("ProgramFiles")));
        //
        if (!File.Exists(pn)) {
            pn = String.Format("{0}\\SA\\Tools\\IEA.exe", AppendSlash(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86)));
            if (!File.Exists(pn))
            {
                pn = String.Format("{0}\\SA\\IEA2\\Tools\\IEA.exe", AppendSlash(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86)));
                if (!File.Exists(pn))
                {
                    pn = String.Format("{0}\\SA\\IEA2\\Tools\\IEA2.exe", AppendSlash(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86)));
                }
            }
        }
        //
        if (File.Exists(pn))
        {
            IniFile i = new IniFile(pn);
            projectPath = i.ReadValue("Web", "Project", String.Empty);
            if (String.IsNullOrEmpty(projectPath))
            {
                projectPath = i.ReadValue("WA", "Project", String.Empty);
            }
        }
        //
        return projectPath;
    }
    #endregion
    #region << form events >>
    /// <summary>
    /// Restores a minimized form and makes it the foreground window. The two SystemParametersInfo
    /// calls come before and after the show and foreground steps, and the second call passes
    /// 200000. Setting TopMost to true and then false raises the window above others without
    /// leaving it pinned on top. Any exception here is swallowed.
    /// </summary>
    private void BringWindowForward()
    {
        try
        {
            if (WindowState == FormWindowState.Minimized)
            {
                SystemParametersInfo(8193u, 0u, 0u, 3u);
                ShowWindowAsync(this.Handle, 1);
                SetForegroundWindow(this.Handle);
                SystemParametersInfo(8193u, 200000u, 200000u, 3u);
            }
            this.TopMost = true;
            this.TopMost = false;
        }
        catch
        {
        }
    }
    private void EnableActivationTimer()
    {
        cTmr.Enabled = true;
    }
    /// <summary>
    /// Each button and browse action calls this first, and so does each cTmr tick. It stops cTmr if
    /// the timer is still running and clears the TopMost flag that InitializeComponent sets.
    /// </summary>
    private void DisableActivation()
    { 
        if (cTmr.Enabled == true)
        {
            cTmr.Enabled = false;
        }
        //
        this.TopMost = false;
    }
    /// <summary>
    /// Runs before the form is first shown, so the starting page and path are in place before the
    /// first paint.
    /// </summary>
    private void Form1_Load(object sender, EventArgs e)
    {
        if (!InitializeStartup())
        {
            Close();
        }
    }
    private void Form1_FormClosed(object sender, FormClosedEventArgs e)
    {
        CleanUp();
    }
    private void CloseForm()
    {
        Close();
    }
    private void CleanUp()
    {
    }
    /// <summary>
    /// cTmr repeats every 2 seconds until DisableActivation disables it.
    /// </summary>
    private void cTmr_Tick(object sender, EventArgs e)
    {
        // The first tick stops cTmr here, so the window is brought forward only once, about two
        // seconds after the form is shown.
        DisableActivation();
        BringWindowForward();
    }
    private void Form1_Shown(object sender, EventArgs e)
    {
        EnableActivationTimer();
    }
    private void btnCancel_Click(object sender, EventArgs e)
    {
        ExitWizard();
    }
    /// <summary>
    /// Close goes through Form1_FormClosing, so the user is still asked to confirm unless a
    /// successful run has cleared confirmClose.
    /// </summary>
    private void ExitWizard()
    {
        DisableActivation();
        CloseForm();
    }
    private void btnNext_Click(object sender, EventArgs e)
    {
        StartCheck();
    }
    private void StartCheck()
    {
        DisableActivation();
        RunInstall(String.Empty);
    }
    private void pTxt_Browse(object sender, EventArgs e)
    {
        BrowseForFolder();
    }
    /// <summary>
    /// Clears TopMost before opening the dialog. A cancelled dialog leaves the current path
    /// unchanged.
    /// </summary>
    private void BrowseForFolder()
    {
        DisableActivation();
        using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
        {
            folderBrowserDialog.Description = "Please browse and select the folder containing the web files.";
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                pTxt.SetPath(folderBrowserDialog.SelectedPath);
            }
        }
    }
    private void pTmr_Tick(object sender, EventArgs e)
    {
        // The timer is disabled first, so the automatic run happens once per launch even when it
        // fails and returns to the path page.
        pTmr.Enabled = false;
        DisableActivation();
        RunInstall(String.Empty);
    }
    /// <summary>
    /// Runs the whole check and update on the UI thread. A failed check shows a message and returns
    /// to Page1. A declined access prompt or an invalid access path goes to Page4 instead, where
    /// Retry can send the path again. Next and the timer pass an empty accessPath, and Retry passes
    /// the hidden box's text once that box is shown. The database must be connected before the
    /// access checks, and the access path is saved before any records are written.
    /// </summary>
    private void RunInstall(String accessPath)
    {
        TabControl1.ShowPage(Page3);
        // Lets the working page paint before the blocking work below starts.
        Application.DoEvents();
        //
        Database db;
        String webPath = pTxt.GetPath();
        // The text is trimmed only for this emptiness test, so a path made of spaces is rejected;
        // the untrimmed text is used from here on.
        if(String.IsNullOrEmpty(webPath.Trim()))
        {
            System.Windows.Forms.MessageBox.Show("Please provide the path to the web files.", "SA Install Monitor", MessageBoxButtons.OK, MessageBoxIcon.Information);
            TabControl1.ShowPage(Page1);
            return;
        }
        else if (!System.IO.Directory.Exists(webPath))
        {
            System.Windows.Forms.MessageBox.Show(String.Format("The supplied Web Files location ({0}) was not found.", webPath), "SA Install Monitor", MessageBoxButtons.OK, MessageBoxIcon.Error);
            TabControl1.ShowPage(Page1);
            return;
        }
        //
        webPath = AppendSlash(webPath);
        //
        if (!System.IO.File.Exists(String.Format("{0}siteadmin.asp", webPath)))
        {
            System.Windows.Forms.MessageBox.Show(String.Format("The supplied Web Files location ({0}) doesn't appear to contain any web files.", webPath), "SA Install Monitor", MessageBoxButtons.OK, MessageBoxIcon.Error);
            TabControl1.ShowPage(Page1);
            return;
        }
        //
        String productVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(String.Format("{0}siteadmin.asp", webPath)).ProductVersion;
        //
        try
        {
            // Parsed with the invariant culture, so "4.2" gives 4.2 in any locale. A dotted
            // version such as "4.2.1" throws and lands in the catch, and a null ProductVersion
            // converts to 0.
            upVer = Convert.ToDecimal(productVersion, System.Globalization.CultureInfo.InvariantCulture);
        }
        catch (Exception ex)
        {
            System.Windows.Forms.MessageBox.Show(String.Format("Error reading the Package Version : {0}", ex.Message), "SA Install Monitor", MessageBoxButtons.OK, MessageBoxIcon.Error);
            TabControl1.ShowPage(Page1);
            return;
        } 
        if (!System.IO.File.Exists(String.Format("{0}adminhome.asp", webPath)))
        {
            System.Windows.Forms.MessageBox.Show(String.Format("The Web Files Location found at ({0}) doesn't appear to contain include an 'adminhome.asp' file.", webPath), "SA Install Monitor", MessageBoxButtons.OK, MessageBoxIcon.Error);
            TabControl1.ShowPage(Page1);
            return;
        }
        // get the database path from the web files
        IniFile ini = new IniFile(String.Format("{0}adminhome.asp", webPath));
        // adminhome.asp is read through IniFile for the DBPath key in the SQLConv section. The
        // folder it names must exist.
        String dbPath = ini.ReadValue("SQLConv", "DBPath", String.Empty);
        //
        if (String.IsNullOrEmpty(dbPath) || !System.IO.Directory.Exists(dbPath))
        {
            System.Windows.Forms.MessageBox.Show(String.Format("The database path ({0}) doesn't exist. Cannot continue...", dbPath), "SA Install Monitor", MessageBoxButtons.OK, MessageBoxIcon.Error);
            TabControl1.ShowPage(Page1);
            return;
        }
        //
        dbPath = AppendSlash(dbPath);
        //
        DatabaseLoader loader = null;
        try
        {
            loader = new DatabaseLoader();
            // GetAppDirectory ends with a separator, so the data file resolves to FTS.mdf inside
            // the .fts folder beside the program.
            loader.Initialize(String.Format("{0}.fts\\FTS.mdf", GetAppDirectory()), "_fts$$_");
            loader.SetDataPath(dbPath);
        }
        catch (Exception erre)
        {
            System.Windows.Forms.MessageBox.Show(String.Format("Inclosed error occurred whilst [inSAPath] - {0}", erre.Message), "SA Install Monitor", MessageBoxButtons.OK, MessageBoxIcon.Error);
            TabControl1.ShowPage(Page1);
            return;
        }
        //
        db = null;
        try
        {
            db = loader.Open();
            // KeepOpen is set before Connect. Every return below this point calls db.Close first.
            db.KeepOpen = true;
            db.Connect();
        }
        catch (Exception erre)
        {
            System.Windows.Forms.MessageBox.Show(String.Format(StringTable.Get(-1006776719), dbPath, erre.Message), "SA Install Monitor", MessageBoxButtons.OK, MessageBoxIcon.Error);
            TabControl1.ShowPage(Page1);
            return;
        }
        //
        if (String.IsNullOrEmpty(accessPath))
        {
            // Consulted only when no path was supplied. Failed stops the run and PromptRequired
            // asks the user. Any other result leaves accessPath empty for ValidateAccessPath
            // below.
            ResultCode access = db.CheckAccess();
            if (access == ResultCode.Failed)
            {
                System.Windows.Forms.MessageBox.Show("The path to the AccessForge is not specified and could not be determined. Cannot continue.", "SA Install Monitor", MessageBoxButtons.OK, MessageBoxIcon.Error);
                db.Close();
                TabControl1.ShowPage(Page1);
                return;
            }
            else if (access == ResultCode.PromptRequired)
            {
                // An empty answer from the prompt sends the user to Page4 instead of the path
                // page.
                accessPath = db.RequestAccessPath(this.Handle);
                if (String.IsNullOrEmpty(accessPath))
                {
                    db.Close();
                    TabControl1.ShowPage(Page4);
                    return;
                }
            }
        }
        // Runs for every path, whether supplied or prompted. A rejected path goes to Page4 so that
        // Retry can try again.
        if (!db.ValidateAccessPath(accessPath))
        {
            db.Close();
            TabControl1.ShowPage(Page4);
            return;
        }
        //
        SettingsStore ir = new SettingsStore();
        // The access path is stored under the database's Id only when the store loads. A failed
        // load skips the save without stopping the run.
        if (ir.Load())
        {
            ir.SetValue(db.GetInfo().Id, accessPath);
            ir.Save();
        }
        // Must run before UpdateRecords, because it fills definitions and strStartPage. It returns
        // true whenever it finishes.
        if (!LoadDefinitions())
        {
            db.Close();
            TabControl1.ShowPage(Page1);
            return;
        }
        Boolean updated = false;
        // Exceptions from UpdateRecords, such as a non-numeric tag, are reported here and leave
        // updated false.
        try
        {
            updated = UpdateRecords(db, dbPath);
        }
        catch (Exception erre)
        {
            // The Close below drops the uncommitted transaction, so nothing of this run is kept.
            System.Windows.Forms.MessageBox.Show(String.Format("Error updating the records : {0}", erre.Message), "SA Install Monitor", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        if (!updated)
        {
            db.Close();
            TabControl1.ShowPage(Page1);
            return;
        }
        db.Close();
        // strStartPage is resolved against the program folder and opened through the shell in a
        // maximized window. A launch failure is ignored.
        if (!String.IsNullOrEmpty(strStartPage))
        {
            ProcessStartInfo processInfo = new ProcessStartInfo();
            processInfo.FileName = String.Format("{0}{1}", GetAppDirectory(), strStartPage);
            processInfo.UseShellExecute = true;
            processInfo.WindowStyle = ProcessWindowStyle.Maximized;
            //
            try
            {
                System.Diagnostics.Process.Start(processInfo);
            }
            catch
            {
                // whoops, we tried...
            }
        }
        //
        confirmClose = false;
        // confirmClose was cleared just above, so this close skips the confirmation prompt.
        CloseForm();
    }
    #endregion
    /// <summary>
    /// For each definition row and each of its tags, writes one record to the records table and
    /// seven field rows to a second table. Support files are copied first, and only the record and
    /// field writes happen inside the transaction. New records take IDs counting up from the
    /// highest stored Unique_ID: with 41 stored and two unmatched tags, they get 42 and 43. Returns
    /// false if copying fails or no ID can be read. Exceptions propagate to RunInstall.
    /// </summary>
    private Boolean UpdateRecords(Database dba, String dbPath)
    {
        Record rcrd;
        String fieldValue, fieldName, fieldType;
        int lastId;
        QueryFilter fltr;
        ResultSet ors;
        //
        if (!CopySupportFiles(dbPath))
        {
            return false;
        }
        //
        int indx;
        String tag;
        int fieldNo, tagIndex;
        string[] flts, fieldFilters;
        String includeValue;
        char[] sep;
        String[] tgt, updFilter;
        // FTS.cfg supplies the include values that case 3 substitutes into HIERARCHY1.
        IniFile ini = new IniFile(String.Format("{0}.fts\\FTS.cfg", GetAppDirectory()));
        fltr = null;
        rcrd = null;
        indx = 0;
        //
        lastId = GetLastRecordId(dba);
        if (lastId < 0)
        {
            ExportAndClear(dba, dbPath);
            lastId = GetLastRecordId(dba);
            if (lastId < 0)
            {
                System.Windows.Forms.MessageBox.Show("Fatal error detected, cannot retrieve records from 'sys_Inst'.",  "SA Install Monitor", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }
        //
        dba.BeginTransaction();
        foreach (System.Data.DataRow rw in definitions.Rows)
        {
            // Same_Tags holds integers separated by semicolons. "3;;7" yields tags 3 and 7,
            // because empty pieces are skipped.
            String SameTG = rw["Same_Tags"].ToString();
            sep = ";".ToCharArray();
            tgt = SameTG.Split(sep);
            for (tagIndex = 0; tagIndex < tgt.Length; ++tagIndex)
            {
                tag = tgt[tagIndex];
                if (!String.IsNullOrEmpty(tag))
                {
                    flts = new string[3];
                    // The tag, the iMFC value and a fixed condition together select the existing
                    // record for this definition and tag.
                    flts[0] = String.Format("Same_Tags = {0}", Convert.ToInt32(tag));
                    // Single quotes are doubled so the value stays inside the quoted literal; ab'c
                    // becomes ab''c.
                    flts[1] = String.Format("iMFC = '{0}'", rw["iMFC"].ToString().Replace("'", "''"));
                    flts[2] = StringTable.Get(-1006779801);
                    fltr = QueryRunner.FilterBuilder.Build(flts);

                    ors = QueryRunner.Select(dba, StringTable.Get(-1006779798), fltr, null, null, 0, -1);
                    rcrd = new Record();
                    // 
                    if (ors == null)
                    {
                        lastId++;
                        indx = lastId;
                        rcrd.Set("Unique_ID", ColumnRef.FromInt(indx));
                    }
                    else
                    {
                        indx = ors.Field("Unique_ID").AsInt();
                    }
                    rcrd.Set("Same_Tags", ColumnRef.FromInt(Convert.ToInt32(tag)));
                    rcrd.Set("iMFC", ColumnRef.FromString(rw["iMFC"].ToString()));
                    rcrd.Set("InLE", ColumnRef.FromString(rw["InLE"].ToString()));
                    rcrd.Set("INTG", ColumnRef.FromString(rw["INTG"].ToString()));
                    //
                    if (ors == null)
                    {
                        dba.Save(StringTable.Get(-1006779798), rcrd);
                    }
                    else
                    {
                        fieldFilters = new string[1];
                        fieldFilters[0] = String.Format("Unique_ID = {0}", indx);
                        dba.Save(StringTable.Get(-1006779798), rcrd, QueryRunner.FilterBuilder.Build(fieldFilters));
                    }
                    // add the field values
                    fieldName = String.Empty;
                    fieldType = String.Empty;
                    fieldValue = String.Empty;
                    includeValue = String.Empty;
                    // Each of the seven passes maps one definitions column to a type and a value.
                    // Only case 3 changes the value before saving.
                    for (fieldNo = 1; fieldNo <= 7; fieldNo++)
                    {
                        switch (fieldNo)
                        {
                            case 1:
                                fieldName = StringTable.Get(-1006779730);
                                fieldType = StringTable.Get(-1006779715);
                                fieldValue = rw[fieldName].ToString();
                                break;
                            case 2:
                                fieldName = StringTable.Get(-1006779707);
                                fieldType = StringTable.Get(-1006779696);
                                fieldValue = rw[fieldName].ToString();
                                break;
                            case 3:
                                fieldName = "HIERARCHY1";
                                fieldType = StringTable.Get(-1006779696);
                                fieldValue = rw[fieldName].ToString();
                                // When the definition names an include section, the value read
                                // from FTS.cfg for this tag replaces the placeholder built from
                                // the section name. A missing key substitutes an empty string.
                                if (!String.IsNullOrEmpty(rw["xFile1"].ToString()))
                                {
                                    includeValue = ini.ReadValue(rw["xFile1"].ToString(), String.Format(StringTable.Get(-1006779644), tag), String.Empty);
                                    fieldValue = fieldValue.Replace(String.Format(StringTable.Get(-1006779640), rw["xFile1"].ToString()), includeValue);
                                }
                                break;
                            case 4:
                                fieldName = StringTable.Get(-1006779620);
                                fieldType = StringTable.Get(-1006779696);
                                fieldValue = rw[fieldName].ToString();
                                break;
                            case 5:
                                fieldName = StringTable.Get(-1006779598);
                                fieldType = StringTable.Get(-1006779696);
                                fieldValue = rw[fieldName].ToString();
                                break;
                            case 6:
                                fieldName = StringTable.Get(-1006779575);
                                fieldType = StringTable.Get(-1006779715);
                                fieldValue = rw[fieldName].ToString();
                                break;
                            case 7:
                                fieldName = StringTable.Get(-1006779546);
                                fieldType = StringTable.Get(-1006779715);
                                fieldValue = rw[fieldName].ToString();
                                break;
                        }
                        // Field rows are selected by this record's ID and the field name, so a
                        // rerun updates the same seven rows instead of adding new ones.
                        updFilter = new string[2];
                        updFilter[0] = String.Format(StringTable.Get(-1006779532), indx.ToString());
                        updFilter[1] = String.Format(StringTable.Get(-1006779507), fieldName);
                        fltr = QueryRunner.FilterBuilder.Build(updFilter);
                        ors = QueryRunner.Select(dba, StringTable.Get(-1006779482), fltr, null, null, 0, -1);
                        rcrd = new Record();
                        rcrd.Set(StringTable.Get(-1006779465), ColumnRef.FromString(indx.ToString()));
                        rcrd.Set(StringTable.Get(-1006779464), ColumnRef.FromString(fieldName));
                        rcrd.Set(StringTable.Get(-1006779447), ColumnRef.FromString(fieldType));
                        rcrd.Set(StringTable.Get(-1006779429), ColumnRef.FromString(fieldValue));
                        if (ors == null)
                        {
                            dba.Save(StringTable.Get(-1006779482), rcrd);
                        }
                        else
                        {
                            dba.Save(StringTable.Get(-1006779482), rcrd, fltr);
                        }
                    }
                }
            }
        }
        // Reached only when every definition and tag was written. An exception skips the commit.
        dba.CommitTransaction();
        //
        return true;
    }
    /// <summary>
    /// Saves a text copy of the records that match a fixed filter, and of their field rows, to two
    /// files in the common application data folder, deleting each set after reading it. If the
    /// first file cannot be written, the method returns before any delete. Records are deleted by
    /// the same filter even when none were selected, and field rows are deleted only for the IDs
    /// exported.
    /// </summary>
    private void ExportAndClear(Database dba, String dbPath)
    {
        ResultSet results;
        StringBuilder sb = null;
        // The stamp has minute resolution and both file names are formatted with it, so a second
        // run within the same minute overwrites the earlier files.
        string timestamp = System.DateTime.Now.ToString("yyyyMMdd-HHmm");
        List<int> exportedIds = new List<int>();
        string[] exportFilter = new string[1];
        exportFilter[0] = StringTable.Get(-1006779391);

        results = QueryRunner.Select(dba, StringTable.Get(-1006779798), QueryRunner.FilterBuilder.Build(exportFilter), null, null, 0, -1);

        if (results != null)
        {
            sb = new StringBuilder("Install Monitor Data Export");
            sb.AppendLine();
            // The current row is read before the first MoveNext, and a false result from MoveNext
            // ends the loop.
            do
            {
                sb.AppendLine(String.Format("[{0}] [{1}] [{2}] [{3}]",
                    results.Field("Unique_ID").AsInt(), results.Field("iMFC").AsString(), results.Field("INTG").AsString(), results.Field("Same_Tags").AsInt()));
                exportedIds.Add(results.Field("Unique_ID").AsInt());
            }
            while (results.MoveNext() == true);

            // A failed export write returns before the delete, so no record is lost unexported.
            try
            {
                File.WriteAllText(String.Format(StringTable.Get(-1006779314), AppendSlash(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)) + StringTable.Get(-1006779290), timestamp), sb.ToString());
            }
            catch
            {
                return;
            }
        }
        string[] clearFilter = new string[1];
        clearFilter[0] = StringTable.Get(-1006779391);
        dba.Delete(StringTable.Get(-1006779798), QueryRunner.FilterBuilder.Build(clearFilter));
        //
        sb = new StringBuilder("Install Monitor Record Export");
        sb.AppendLine();
        string[] selFilter, delFilter;
        // Only the IDs collected above are visited, so field rows of records that were not
        // exported stay in place.
        foreach (int inst in exportedIds)
        {
            selFilter = new string[1];
            selFilter[0] = String.Format(StringTable.Get(-1006779532), inst.ToString());
            results = QueryRunner.Select(dba, StringTable.Get(-1006779482), QueryRunner.FilterBuilder.Build(selFilter), null, null, 0, -1);
            if (results != null)
            {
                do
                {
                    sb.AppendLine(String.Format("[{0}] [{1}] [{2}] [{3}]",
                        results.Field(StringTable.Get(-1006779465)).AsString(), results.Field(StringTable.Get(-1006779464)).AsString(), results.Field(StringTable.Get(-1006779447)).AsString(), results.Field(StringTable.Get(-1006779429)).AsString()));
                }
                while (results.MoveNext() == true);
                //
                delFilter = new string[1];
                delFilter[0] = String.Format(StringTable.Get(-1006779532), inst.ToString());
                dba.Delete(StringTable.Get(-1006779482), QueryRunner.FilterBuilder.Build(delFilter));
            }
        }
        // This file is written after the field rows are deleted, and any write error is ignored.
        try
        {
            File.WriteAllText(String.Format(StringTable.Get(-1006779235), AppendSlash(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)) + StringTable.Get(-1006779290), timestamp), sb.ToString());
        }
        catch
        {
        }
    }
    //
    private int GetLastRecordId(Database dba)
    {
        // Sorts by Unique_ID in descending order and takes the first row, so the result is the
        // highest ID, or 0 when the result set is null.
        int r = 0;
        QueryOptions options = new QueryOptions();
        options.AddSort("Unique_ID", SettingValue.Descending);
        ResultSet oR = QueryRunner.Select(dba, StringTable.Get(-1006779798), null, null, options, 0, -1);
        if (oR != null)
        {
            r = oR.Field("Unique_ID").AsInt();
        }
        return r;
    }
    /// <summary>
    /// Copies nine support files from the program folder into the database folder and skips any
    /// that already exist there, so existing copies are never replaced. The first failed copy shows
    /// a message and returns false, and files copied before it stay in place.
    /// </summary>
    private bool CopySupportFiles(String targetPath)
    {
        List<string> files = new List<string>();
        files.Add(StringTable.Get(-1006779209));
        files.Add(StringTable.Get(-1006779196));
        files.Add(StringTable.Get(-1006779183));
        files.Add(StringTable.Get(-1006779154));
        files.Add(StringTable.Get(-1006779143));
        files.Add(StringTable.Get(-1006779116));
        files.Add(StringTable.Get(-1006779089));
        files.Add(StringTable.Get(-1006779078));
        files.Add(StringTable.Get(-1006779051));
        String target = String.Empty;
        String source = String.Empty;
        foreach (String file in files)
        {
            target = String.Format("{0}{1}", targetPath, file);
            source = String.Format("{0}{1}", GetAppDirectory(), file);
            if (!File.Exists(target))
            {
                try
                {
                    File.Copy(source, target, false);
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(String.Format(StringTable.Get(-1006779040), ex.Message), "SA Install Monitor", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
        }
        return true;
    }
    /// <summary>
    /// Rebuilds definitions from the IUIS section of FTS.cfg, one row per numbered DocType key
    /// starting at 1. Reading stops at the first empty or missing key: with DocType1 and DocType2
    /// set and DocType3 absent, two rows are built and any DocType4 is ignored. Several keys fall
    /// back to a shared default when absent. The method also sets strStartPage.
    /// </summary>
    private bool LoadDefinitions()
    {
        definitions = new System.Data.DataTable();
        // This Unique_ID is a fresh Guid for each row and is separate from the integer IDs that
        // UpdateRecords assigns.
        definitions.Columns.Add("Unique_ID", typeof(System.Guid));
        definitions.Columns.Add("iMFC", typeof(string));
        definitions.Columns.Add("InLE", typeof(string));
        definitions.Columns.Add("INTG", typeof(string));
        definitions.Columns.Add("Same_Tags", typeof(string));
        definitions.Columns.Add(StringTable.Get(-1006779730), typeof(string));
        definitions.Columns.Add("HIERARCHY1", typeof(string));
        definitions.Columns.Add(StringTable.Get(-1006779598), typeof(string));
        definitions.Columns.Add(StringTable.Get(-1006779707), typeof(string));
        definitions.Columns.Add(StringTable.Get(-1006779620), typeof(string));
        definitions.Columns.Add(StringTable.Get(-1006779575), typeof(string));
        definitions.Columns.Add(StringTable.Get(-1006779546), typeof(string));
        definitions.Columns.Add("xFile1", typeof(string));
        int x;
        IniFile ini = new IniFile(String.Format("{0}.fts\\FTS.cfg", GetAppDirectory()));
        DataRow rw;
        String itemDocType;
        String docType = ini.ReadValue("IUIS", "DocType", String.Empty);
        strStartPage = ini.ReadValue(StringTable.Get(-1006778893), StringTable.Get(-1006778888), String.Empty);
        for (x = 1; x > 0; x++)
        {
            itemDocType = ini.ReadValue("IUIS", String.Format("DocType{0}", x), String.Empty);
            if (String.IsNullOrEmpty(itemDocType))
            {
                break;
            }
            rw = definitions.NewRow();
            rw["Unique_ID"] = System.Guid.NewGuid();
            rw["iMFC"] = itemDocType;
            rw["InLE"] = ini.ReadValue("IUIS", String.Format("Content{0}", x), String.Empty);
            rw["INTG"] = ini.ReadValue("IUIS", String.Format("Last{0}", x), String.Empty);
            rw["Same_Tags"] = ini.ReadValue("IUIS", String.Format("SameTags{0}", x), String.Empty);
            rw[StringTable.Get(-1006779730)] = ini.ReadValue("IUIS", String.Format(StringTable.Get(-1006778800), x), StringTable.Get(-1006774178));
            // The $$IUI$$ placeholder in the channel label is replaced by the section's DocType
            // value.
            rw["HIERARCHY1"] = ini.ReadValue("IUIS", String.Format("ChannelLabel{0}", x), String.Empty).Replace("$$IUI$$", docType);
            rw[StringTable.Get(-1006779598)] = ini.ReadValue("IUIS", String.Format(StringTable.Get(-1006778733), x), StringTable.Get(-1006774178));
            rw[StringTable.Get(-1006779707)] = ini.ReadValue("IUIS", String.Format(StringTable.Get(-1006778697), x), String.Empty);
            rw[StringTable.Get(-1006779620)] = ini.ReadValue("IUIS", String.Format(StringTable.Get(-1006778673), x), String.Empty);
            rw[StringTable.Get(-1006779575)] = ini.ReadValue("IUIS", String.Format(StringTable.Get(-1006778654), x), StringTable.Get(-1006774178));
            rw[StringTable.Get(-1006779546)] = ini.ReadValue("IUIS", String.Format(StringTable.Get(-1006778628), x), StringTable.Get(-1006774178));
            rw["xFile1"] = ini.ReadValue("IUIS", String.Format("Include{0}", x), String.Empty);
            definitions.Rows.Add(rw);
            continue;
        }
        //
        return true;
    }
    #region << utilities >>
    /// <summary>
    /// Any answer other than Yes cancels the close, and this applies to Cancel and Exit as well.
    /// </summary>
    private void Form1_FormClosing(object sender, FormClosingEventArgs e)
    {
        if (this.confirmClose)
        {
            if (System.Windows.Forms.MessageBox.Show("Are you sure?", "Cancel Install Monitor?", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) != DialogResult.Yes)
            {
                e.Cancel = true;
            }
        }
    }
    /// <summary>
    /// Adds a trailing separator only when one is missing: C:\Web becomes C:\Web\ and C:\Web\ is
    /// unchanged. A null path throws.
    /// </summary>
    private String AppendSlash(String path)
    {
        if (path.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
        {
            return path;
        }
        //
        return String.Format("{0}{1}", path, System.IO.Path.DirectorySeparatorChar.ToString());
    }
    private void btnExit_Click(object sender, EventArgs e)
    {
        ExitWizard();
    }
    #endregion
    private void btnRetry_Click(object sender, EventArgs e)
    {
        Retry();
    }
    /// <summary>
    /// The box is read only after it has been revealed, so an ordinary Retry sends an empty path
    /// and repeats the automatic detection.
    /// </summary>
    private void Retry()
    {
        DisableActivation();
        RunInstall(txtAccessPath.Visible ? txtAccessPath.Text : String.Empty);
    }

    /// <summary>
    /// KeyPreview is on, so keys typed into any child control arrive here too. The match ignores
    /// case and can occur anywhere in the buffer. Once the box is shown, the buffer stops growing.
    /// </summary>
    private void Form1_KeyPress(object sender, KeyPressEventArgs e)
    {
        if (txtAccessPath.Visible == false)
        {
            this.keyBuffer = this.keyBuffer + e.KeyChar;
            if (keyBuffer.ToLower().Contains("comemsmonitor"))
            {
                txtAccessPath.Visible = true;
                lblAccessPath.Visible = true;
            }
        }
    }
    /// <summary>
    /// Disposing the designer container also disposes both timers, since they were created with it.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    /// <summary>
    /// Designer layout: three pages, a form that starts TopMost and centered with a fixed border,
    /// cTmr at 2000 ms, pTmr at 4000 ms, and KeyPreview routing keystrokes to Form1_KeyPress.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        ComponentResourceManager resources = new ComponentResourceManager(typeof(InstallerForm));
        TabControl1 = new WizardTabControl();
        Page1 = new TabPage();
        btnCancel = new Button();
        btnNext = new Button();
        lblPath = new Label();
        pTxt = new PathPicker();
        lblIntro = new Label();
        picIntro = new PictureBox();
        Page3 = new TabPage();
        lblWorking = new Label();
        picWorking = new PictureBox();
        Page4 = new TabPage();
        lblAccessPath = new Label();
        txtAccessPath = new TextBox();
        lblSummaryTitle = new Label();
        btnExit = new Button();
        btnRetry = new Button();
        lblSummary = new Label();
        picSummary = new PictureBox();
        cTmr = new Timer(components);
        pTmr = new Timer(components);
        TabControl1.SuspendLayout();
        Page1.SuspendLayout();
        ((ISupportInitialize)picIntro).BeginInit();
        Page3.SuspendLayout();
        ((ISupportInitialize)picWorking).BeginInit();
        Page4.SuspendLayout();
        ((ISupportInitialize)picSummary).BeginInit();
        this.SuspendLayout();
        //
        // TabControl1
        //
        TabControl1.Controls.Add(Page1);
        TabControl1.Controls.Add(Page3);
        TabControl1.Controls.Add(Page4);
        TabControl1.Dock = DockStyle.Fill;
        TabControl1.ItemSize = new Size(131, 1);
        TabControl1.Location = new Point(0, 0);
        TabControl1.Name = StringTable.Get(-1006766006);
        TabControl1.SetPageIndex(0);
        TabControl1.SetShowTabs(false);
        TabControl1.Size = new Size(444, 157);
        TabControl1.TabIndex = 0;
        //
        // Page1
        //
        Page1.Controls.Add(btnCancel);
        Page1.Controls.Add(btnNext);
        Page1.Controls.Add(lblPath);
        Page1.Controls.Add(pTxt);
        Page1.Controls.Add(lblIntro);
        Page1.Controls.Add(picIntro);
        Page1.Location = new Point(4, 5);
        Page1.Name = StringTable.Get(-1006765988);
        Page1.Padding = new Padding(3);
        Page1.Size = new Size(436, 148);
        Page1.TabIndex = 0;
        Page1.Text = StringTable.Get(-1006765988);
        Page1.UseVisualStyleBackColor = true;
        //
        // btnCancel
        //
        btnCancel.Location = new Point(353, 120);
        btnCancel.Name = StringTable.Get(-1006765966);
        btnCancel.Size = new Size(75, 23);
        btnCancel.TabIndex = 5;
        btnCancel.Text = StringTable.Get(-1006765950);
        btnCancel.UseVisualStyleBackColor = true;
        btnCancel.Click += new EventHandler(btnCancel_Click);
        //
        // btnNext
        //
        btnNext.Location = new Point(272, 120);
        btnNext.Name = StringTable.Get(-1006765931);
        btnNext.Size = new Size(75, 23);
        btnNext.TabIndex = 4;
        btnNext.Text = StringTable.Get(-1006765927);
        btnNext.UseVisualStyleBackColor = true;
        btnNext.Click += new EventHandler(btnNext_Click);
        //
        // lblPath
        //
        lblPath.AutoSize = true;
        lblPath.Font = new Font(StringTable.Get(-1006774269), 9f, FontStyle.Bold);
        lblPath.Location = new Point(12, 70);
        lblPath.Name = StringTable.Get(-1006765920);
        lblPath.Size = new Size(295, 15);
        lblPath.TabIndex = 3;
        lblPath.Text = StringTable.Get(-1006765882);
        //
        // pTxt
        //
        pTxt.SetPath(String.Empty);
        pTxt.SetReadOnly(false);
        pTxt.Location = new Point(12, 88);
        pTxt.MaximumSize = new Size(2333, 23);
        pTxt.SetMaxLength(32767);
        pTxt.Name = StringTable.Get(-1006765789);
        pTxt.SetButtonVisible(true);
        pTxt.SetButtonImage((Image)resources.GetObject(StringTable.Get(-1006765775)));
        pTxt.Size = new Size(417, 23);
        pTxt.TabIndex = 2;
        pTxt.SetButtonText(null);
        pTxt.AddBrowseHandler(new EventHandler(pTxt_Browse));
        //
        // lblIntro
        //
        lblIntro.Location = new Point(66, 12);
        lblIntro.Name = StringTable.Get(-1006765731);
        lblIntro.Size = new Size(367, 48);
        lblIntro.TabIndex = 1;
        lblIntro.Text = StringTable.Get(-1006765701);
        //
        // picIntro
        //
        picIntro.Image = (Image)resources.GetObject(StringTable.Get(-1006765407));
        picIntro.Location = new Point(12, 12);
        picIntro.Name = StringTable.Get(-1006765379);
        picIntro.Size = new Size(48, 48);
        picIntro.SizeMode = PictureBoxSizeMode.AutoSize;
        picIntro.TabIndex = 0;
        picIntro.TabStop = false;
        //
        // Page3
        //
        Page3.Controls.Add(lblWorking);
        Page3.Controls.Add(picWorking);
        Page3.Location = new Point(4, 5);
        Page3.Name = StringTable.Get(-1006765361);
        Page3.Padding = new Padding(3);
        Page3.Size = new Size(436, 148);
        Page3.TabIndex = 2;
        Page3.Text = StringTable.Get(-1006765361);
        Page3.UseVisualStyleBackColor = true;
        //
        // lblWorking
        //
        lblWorking.AutoSize = true;
        lblWorking.Location = new Point(84, 61);
        lblWorking.Name = StringTable.Get(-1006765345);
        lblWorking.Size = new Size(319, 15);
        lblWorking.TabIndex = 1;
        lblWorking.Text = StringTable.Get(-1006765335);
        //
        // picWorking
        //
        picWorking.Image = (Image)resources.GetObject(StringTable.Get(-1006765216));
        picWorking.Location = new Point(30, 45);
        picWorking.Name = StringTable.Get(-1006765178);
        picWorking.Size = new Size(48, 48);
        picWorking.SizeMode = PictureBoxSizeMode.AutoSize;
        picWorking.TabIndex = 0;
        picWorking.TabStop = false;
        //
        // Page4
        //
        Page4.Controls.Add(lblAccessPath);
        Page4.Controls.Add(txtAccessPath);
        Page4.Controls.Add(lblSummaryTitle);
        Page4.Controls.Add(btnExit);
        Page4.Controls.Add(btnRetry);
        Page4.Controls.Add(lblSummary);
        Page4.Controls.Add(picSummary);
        Page4.Location = new Point(4, 5);
        Page4.Name = StringTable.Get(-1006765166);
        Page4.Padding = new Padding(3);
        Page4.Size = new Size(436, 148);
        Page4.TabIndex = 3;
        Page4.Text = StringTable.Get(-1006765166);
        Page4.UseVisualStyleBackColor = true;
        //
        // lblAccessPath
        //
        lblAccessPath.AutoSize = true;
        lblAccessPath.Location = new Point(69, 79);
        lblAccessPath.Name = StringTable.Get(-1006765151);
        lblAccessPath.Size = new Size(87, 15);
        lblAccessPath.TabIndex = 10;
        lblAccessPath.Text = StringTable.Get(-1006765116);
        lblAccessPath.Visible = false;
        //
        // txtAccessPath
        //
        txtAccessPath.Location = new Point(159, 76);
        txtAccessPath.Name = StringTable.Get(-1006765104);
        txtAccessPath.Size = new Size(269, 23);
        txtAccessPath.TabIndex = 9;
        txtAccessPath.Visible = false;
        //
        // lblSummaryTitle
        //
        lblSummaryTitle.AutoSize = true;
        lblSummaryTitle.Font = new Font(StringTable.Get(-1006774269), 9f, FontStyle.Bold);
        lblSummaryTitle.ForeColor = Color.Black;
        lblSummaryTitle.Location = new Point(69, 8);
        lblSummaryTitle.Name = StringTable.Get(-1006765077);
        lblSummaryTitle.Size = new Size(195, 15);
        lblSummaryTitle.TabIndex = 8;
        lblSummaryTitle.Text = StringTable.Get(-1006765052);
        //
        // btnExit
        //
        btnExit.Location = new Point(353, 120);
        btnExit.Name = StringTable.Get(-1006765010);
        btnExit.Size = new Size(75, 23);
        btnExit.TabIndex = 7;
        btnExit.Text = StringTable.Get(-1006765950);
        btnExit.UseVisualStyleBackColor = true;
        btnExit.Click += new EventHandler(btnExit_Click);
        //
        // btnRetry
        //
        btnRetry.Location = new Point(255, 120);
        btnRetry.Name = StringTable.Get(-1006764995);
        btnRetry.Size = new Size(92, 23);
        btnRetry.TabIndex = 6;
        btnRetry.Text = StringTable.Get(-1006764983);
        btnRetry.UseVisualStyleBackColor = true;
        btnRetry.Click += new EventHandler(btnRetry_Click);
        //
        // lblSummary
        //
        lblSummary.Location = new Point(69, 24);
        lblSummary.Name = StringTable.Get(-1006764954);
        lblSummary.Size = new Size(367, 32);
        lblSummary.TabIndex = 2;
        lblSummary.Text = StringTable.Get(-1006764929);
        //
        // picSummary
        //
        picSummary.Image = (Image)resources.GetObject(StringTable.Get(-1006764670));
        picSummary.Location = new Point(12, 12);
        picSummary.Name = StringTable.Get(-1006764645);
        picSummary.Size = new Size(48, 48);
        picSummary.SizeMode = PictureBoxSizeMode.AutoSize;
        picSummary.TabIndex = 0;
        picSummary.TabStop = false;
        //
        // cTmr
        //
        cTmr.Interval = 2000;
        cTmr.Tick += new EventHandler(cTmr_Tick);
        //
        // pTmr
        //
        pTmr.Interval = 4000;
        pTmr.Tick += new EventHandler(pTmr_Tick);
        //
        // InstallerForm
        //
        this.AutoScaleDimensions = new SizeF(7f, 15f);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.BackColor = Color.White;
        this.ClientSize = new Size(444, 157);
        this.Controls.Add(TabControl1);
        this.Font = new Font(StringTable.Get(-1006774269), 9f);
        this.FormBorderStyle = FormBorderStyle.FixedSingle;
        this.Icon = (Icon)resources.GetObject(StringTable.Get(-1006764630));
        this.KeyPreview = true;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = StringTable.Get(-1006764615);
        this.StartPosition = FormStartPosition.CenterScreen;
        this.Text = StringTable.Get(-1006764598);
        this.TopMost = true;
        this.FormClosing += new FormClosingEventHandler(Form1_FormClosing);
        this.FormClosed += new FormClosedEventHandler(Form1_FormClosed);
        this.Load += new EventHandler(Form1_Load);
        this.Shown += new EventHandler(Form1_Shown);
        this.KeyPress += new KeyPressEventHandler(Form1_KeyPress);
        TabControl1.ResumeLayout(false);
        Page1.ResumeLayout(false);
        Page1.PerformLayout();
        ((ISupportInitialize)picIntro).EndInit();
        Page3.ResumeLayout(false);
        Page3.PerformLayout();
        ((ISupportInitialize)picWorking).EndInit();
        Page4.ResumeLayout(false);
        Page4.PerformLayout();
        ((ISupportInitialize)picSummary).EndInit();
        this.ResumeLayout(false);
    }
}
