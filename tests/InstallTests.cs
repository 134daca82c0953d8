/*
 * Drives the wizard's install step against a temporary database folder and checks what that step
 * leaves in the database. Wizard builds a form whose path box points at generated web files that
 * name the folder. Each test then calls the private RunInstall through Ui.Answer, which answers
 * every modal dialog the call opens and collects their texts. Info reads one column of sys_Info in
 * FTS.mdf to show what the run wrote.
 */
using System.Data;
using System.IO;
using System.Windows.Forms;
using Mono.Data.Sqlite;
using Xunit;

/// <summary>
/// A run of the wizard against a site's database.
/// </summary>
public class InstallTests
{
    internal static string Info(string dbPath, string column)
    {
        // The database is the file FTS.mdf inside the given folder, and the column name is put
        // straight into the query text.
        using (var connection = new SqliteConnection("Data Source=" + Path.Combine(dbPath, "FTS.mdf")))
        {
            connection.Open();
            return new SqliteCommand("SELECT " + column + " FROM sys_Info", connection).ExecuteScalar().ToString();
        }
    }

    private static InstallerForm Wizard(string dbPath)
    {
        var form = new InstallerForm();
        // The generated site's adminhome.asp names dbPath, so the run opens the database in that
        // folder.
        Ui.Get<PathPicker>(form, "pTxt").SetPath(WizardTests.NewSite(dbPath));
        return form;
    }

    [Fact]
    public void NextCreatesTheSiteDatabaseFromTheShippedFile()
    {
        var dbPath = WizardTests.NewFolder();
        using (var form = Wizard(dbPath))
        {
            // Every dialog is cancelled, because this test only checks the database afterwards.
            Ui.Answer(() => Ui.Call(form, "RunInstall", ""), Ui.Result(DialogResult.Cancel));

            // Only the length is checked; 36 is the length of a hyphenated GUID text, 32 hex
            // digits plus 4 hyphens.
            Assert.Equal(36, Info(dbPath, "Id").Length);
        }
    }

    [Fact]
    public void AnUnopenableDatabaseOrAnUnreadableInfoTableReturnsToTheFirstPage()
    {
        var unopenable = WizardTests.NewFolder();
        // Plain text where a SQLite file is expected, so opening the database fails.
        File.WriteAllText(Path.Combine(unopenable, "FTS.mdf"), "not a database, not even close to one");
        var unreadable = WizardTests.NewFolder();
        // A real database whose sys_Info has only an Id column holding 'old', so reading the
        // columns the run needs fails.
        using (var connection = new SqliteConnection("Data Source=" + Path.Combine(unreadable, "FTS.mdf")))
        {
            connection.Open();
            new SqliteCommand("CREATE TABLE sys_Info (Id TEXT); INSERT INTO sys_Info VALUES ('old')", connection).ExecuteNonQuery();
        }
        var cases = new[]
        {
            new[] { unopenable, StringTable.Get(-1006776719) },
            new[] { unreadable, "The path to the AccessForge is not specified and could not be determined. Cannot continue." },
        };
        foreach (var item in cases)
        {
            using (var form = Wizard(item[0]))
            {
                // Exactly one dialog must appear, and its text need only start with the expected
                // message.
                var shown = Ui.Answer(() => Ui.Call(form, "RunInstall", ""), Ui.Result(DialogResult.OK));

                Assert.StartsWith(item[1], Assert.Single(shown));
                Assert.Same(Ui.Get<TabPage>(form, "Page1"), WizardTests.Page(form));
            }
        }
    }

    [Fact]
    public void AccessPathIsAskedForRecordedSavedAndAskedForAgainWhenItsFolderIsGone()
    {
        var dbPath = WizardTests.NewFolder();
        var accessPath = WizardTests.NewFolder();
        using (var form = Wizard(dbPath))
        {
            // Folder picks accessPath in the folder dialog and answers OK to the other dialog, so
            // two dialogs are seen: asked[0] is the folder prompt and asked[1] the one after it.
            var asked = Ui.Answer(() => Ui.Call(form, "RunInstall", ""), Ui.Folder(accessPath));
            Assert.Equal(2, asked.Count);
            Assert.Equal(accessPath, Info(dbPath, "AccessPath"));
            var store = new SettingsStore();
            string saved;
            Assert.True(store.Load());
            // The chosen path is saved under the database's Id.
            Assert.True(store.TryGetValue(Info(dbPath, "Id"), out saved));
            Assert.Equal(accessPath, saved);

            // With the path now recorded, a second run on the same form skips the folder prompt
            // and shows only asked[1].
            var notAsked = Ui.Answer(() => Ui.Call(form, "RunInstall", ""), Ui.Result(DialogResult.OK));
            Assert.Equal(asked[1], Assert.Single(notAsked));

            // Once the folder is gone, the prompt returns, and cancelling it leaves the wizard on
            // Page4.
            Directory.Delete(accessPath);
            var askedAgain = Ui.Answer(() => Ui.Call(form, "RunInstall", ""), Ui.Result(DialogResult.Cancel));
            Assert.Equal(asked[0], Assert.Single(askedAgain));
            Assert.Same(Ui.Get<TabPage>(form, "Page4"), WizardTests.Page(form));
        }
    }

    [Fact]
    public void DefinitionsLoadFromTheConfigAndTheRunStopsAtTheHiddenSupportFiles()
    {
        var dbPath = WizardTests.NewFolder();
        using (var form = Wizard(dbPath))
        {
            // A fresh empty folder is passed as the argument to RunInstall.
            var shown = Ui.Answer(() => Ui.Call(form, "RunInstall", WizardTests.NewFolder()), Ui.Result(DialogResult.OK));

            var definitions = Ui.Get<DataTable>(form, "definitions");
            Assert.Equal(2, definitions.Rows.Count);
            // Rows[1] is the second of the two definitions.
            Assert.Equal("Orders", definitions.Rows[1]["iMFC"]);
            Assert.Equal("1;2", definitions.Rows[1]["Same_Tags"]);
            Assert.Equal("Monitor orders", definitions.Rows[1]["HIERARCHY1"]);
            Assert.StartsWith(StringTable.Get(-1006779040), Assert.Single(shown));
            Assert.Same(Ui.Get<TabPage>(form, "Page1"), WizardTests.Page(form));
        }
    }
}
