/*
 * Drives InstallerForm as a user would, page by page and button by button. NewFolder makes an
 * empty, uniquely named temp folder, and NewSite fills one with the two .asp files that the first
 * page checks for. Page reads the current wizard page from the tab control. The tests change the
 * ProgramFiles environment variable and read the host's command-line arguments, and the assembly
 * runs its tests one at a time.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// The wizard's pages and buttons, as a user drives them.
/// </summary>
public class WizardTests
{
    internal static string NewFolder()
    {
        // The "N" format gives 32 hex digits with no hyphens, so each call makes a new folder.
        return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
    }

    /// <summary>
    /// Web files whose adminhome.asp names the database folder.
    /// </summary>
    internal static string NewSite(string dbPath)
    {
        var web = NewFolder();
        // Only the presence of siteadmin.asp is tested, so its content is minimal.
        File.WriteAllText(Path.Combine(web, "siteadmin.asp"), "<% %>");
        // The DBPath line sits in a [SQLConv] section between the asp delimiters.
        File.WriteAllText(Path.Combine(web, "adminhome.asp"), "<%\n[SQLConv]\nDBPath=" + dbPath + "\n%>");
        return web;
    }

    internal static TabPage Page(InstallerForm form)
    {
        return Ui.Get<WizardTabControl>(form, "TabControl1").SelectedTab;
    }

    /// <summary>
    /// Shows the wizard; the test host has arguments, so the unattended timer is stopped.
    /// </summary>
    internal static InstallerForm Show()
    {
        var form = new InstallerForm();
        form.Show();
        Ui.Get<Timer>(form, "pTmr").Enabled = false;
        return form;
    }

    [Fact]
    public void StartFillsThePathFromTheToolSettings()
    {
        var programFiles = NewFolder();
        // The tool's settings file is looked up under this folder, so the test controls what is
        // found.
        Environment.SetEnvironmentVariable("ProgramFiles", programFiles);
        using (var form = new InstallerForm())
        {
            Assert.Same(Ui.Get<TabPage>(form, "Page1"), Page(form));
            // With no settings file, the path is an empty string.
            Assert.Equal(String.Empty, Ui.Call(form, "ReadProjectPath"));

            var tool = Directory.CreateDirectory(Path.Combine(programFiles, "SA", "Tools", "WA", "Tools")).FullName;
            // The section and key are in lower case here and are still found.
            File.WriteAllText(Path.Combine(tool, "IEA.exe"), "[wa]\nproject = /srv/wa\n");
            Assert.Equal("/srv/wa", Ui.Call(form, "ReadProjectPath"));

            // When both a [WA] and a [Web] section are present, the [Web] value is the one
            // returned.
            File.WriteAllText(Path.Combine(tool, "IEA.exe"), "[WA]\nProject=/srv/wa\n[Web]\nProject=/srv/web\n");
            Assert.Equal("/srv/web", Ui.Call(form, "ReadProjectPath"));
        }
    }

    [Fact]
    public void BrowsePutsTheChosenFolderInThePathBox()
    {
        var folder = NewFolder();
        using (var form = new InstallerForm())
        {
            var picker = Ui.Get<PathPicker>(form, "pTxt");
            // Browse opens a single folder dialog, and it is answered with folder.
            var shown = Ui.Answer(() => Ui.Click(Ui.Get<Button>(picker, "btnBrowse")), Ui.Folder(folder));

            Assert.Single(shown);
            Assert.Equal(folder, picker.GetPath());
        }
    }

    [Fact]
    public void NextWithAWrongPathShowsItsMessageAndReturnsToTheFirstPage()
    {
        // A folder that does not exist, inside one that does.
        var missing = Path.Combine(NewFolder(), "missing");
        var noSiteAdmin = NewFolder();
        var noAdminHome = NewFolder();
        File.WriteAllText(Path.Combine(noAdminHome, "siteadmin.asp"), "<% %>");
        // Web files are valid here, but the database folder they name is missing.
        var noDatabase = NewSite(missing);
        var cases = new[]
        {
            new[] { " ", "Please provide the path to the web files." },
            new[] { missing, "The supplied Web Files location (" + missing + ") was not found." },
            new[] { noSiteAdmin, "The supplied Web Files location (" + noSiteAdmin + "/) doesn't appear to contain any web files." },
            new[] { noAdminHome, "The Web Files Location found at (" + noAdminHome + "/) doesn't appear to contain include an 'adminhome.asp' file." },
            new[] { noDatabase, "The database path (" + missing + ") doesn't exist. Cannot continue..." },
        };
        using (var form = new InstallerForm())
        {
            foreach (var item in cases)
            {
                // The same form is reused, and each case sets its own path.
                Ui.Get<PathPicker>(form, "pTxt").SetPath(item[0]);
                var shown = Ui.Answer(() => Ui.Click(Ui.Get<Button>(form, "btnNext")), Ui.Result(DialogResult.OK));

                // Exactly one message is shown, and its text must match in full.
                Assert.Equal(new[] { item[1] }, shown);
                Assert.Same(Ui.Get<TabPage>(form, "Page1"), Page(form));
            }
        }
    }

    [Fact]
    public void RetryPageShowsTheAccessBoxOnThePhraseRetriesWithItAndAsksBeforeClosing()
    {
        var dbPath = NewFolder();
        var accessPath = NewFolder();
        // The form is shown, because a control on a hidden form never reports Visible as true.
        var form = Show();
        Ui.Get<PathPicker>(form, "pTxt").SetPath(NewSite(dbPath));
        Ui.Get<WizardTabControl>(form, "TabControl1").ShowPage(Ui.Get<TabPage>(form, "Page4"));
        var box = Ui.Get<TextBox>(form, "txtAccessPath");
        // The box stays hidden through each key and appears only after the last one.
        foreach (var key in "xxCOMEMSmonitor")
        {
            Assert.False(box.Visible);
            Ui.Call(form, "OnKeyPress", new KeyPressEventArgs(key));
        }
        Assert.True(box.Visible);

        // With a missing folder, Retry shows a dialog; cancelling it leaves the wizard on Page4.
        box.Text = Path.Combine(accessPath, "missing");
        Ui.Answer(() => Ui.Click(Ui.Get<Button>(form, "btnRetry")), Ui.Result(DialogResult.Cancel));
        Assert.Same(Ui.Get<TabPage>(form, "Page4"), Page(form));

        box.Text = accessPath;
        // An existing folder is written to sys_Info as AccessPath.
        Ui.Answer(() => Ui.Click(Ui.Get<Button>(form, "btnRetry")), Ui.Result(DialogResult.OK));
        Assert.Equal(accessPath, InstallTests.Info(dbPath, "AccessPath"));

        // Both buttons ask "Are you sure?", and answering No keeps the form open.
        foreach (var button in new[] { "btnExit", "btnCancel" })
        {
            var shown = Ui.Answer(() => Ui.Click(Ui.Get<Button>(form, button)), Ui.Result(DialogResult.No));
            Assert.Equal(new[] { "Are you sure?" }, shown);
            Assert.True(form.Visible);
        }
        Ui.Answer(() => Ui.Click(Ui.Get<Button>(form, "btnExit")), Ui.Result(DialogResult.Yes));
        Assert.True(form.IsDisposed);
    }

    [Fact]
    public void AnArgumentRunsUnattendedAfterTheTimer()
    {
        var form = new InstallerForm();
        // The test host's first argument is used as the path.
        var path = Environment.GetCommandLineArgs()[1];
        var shown = Ui.Answer(() =>
        {
            form.Show();
            // With an argument, the wizard opens on Page3 with the argument already in the path
            // box.
            Assert.Same(Ui.Get<TabPage>(form, "Page3"), Page(form));
            Assert.Equal(path, Ui.Get<PathPicker>(form, "pTxt").GetPath());
            // Pumps messages for 4.5 seconds so the timer can fire and run the install unattended.
            // The argument is not a web folder, so the run ends on the not-found message and
            // returns to Page1.
            Ui.Wait(4500);
        }, Ui.Result(DialogResult.OK));

        Assert.Equal(new[] { "The supplied Web Files location (" + path + ") was not found." }, shown);
        Assert.Same(Ui.Get<TabPage>(form, "Page1"), Page(form));
        // Disposed by hand because the form is not in a using block.
        form.Dispose();
    }
}
