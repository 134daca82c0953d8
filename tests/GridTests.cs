/*
 * Drives an LCGrid that is bound through a BindingSource to a three-row table and shown on a real
 * form. The tests check its behaviour through the state it leaves behind: the source's filter,
 * order and position, the marked rows, which columns are visible, the clipboard, and painted
 * pixels. Input reaches the grid as calls through Ui to its key, mouse and header handlers by
 * name. The helpers read back the shown names, the current row and the marked rows.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using lcdgv;
using Xunit;

/// <summary>
/// LCGrid shown on a small table, driven through its grid's events.
/// </summary>
public class GridTests : IDisposable
{
    private readonly DataTable table = new DataTable();
    private readonly BindingSource source;
    private readonly LCGrid grid = new LCGrid();
    private readonly Form form = new Form();

    public GridTests()
    {
        table.Columns.Add("gid", typeof(Guid));
        table.Columns.Add("Name", typeof(string));
        table.Columns.Add("Active", typeof(bool));
        table.Columns.Add("Amount", typeof(int));
        table.Columns.Add("Born", typeof(DateTime));
        table.Columns.Add("Progress", typeof(int));
        table.Rows.Add(Guid.NewGuid(), "Alpha", true, 10, new DateTime(2024, 3, 5), 50);
        table.Rows.Add(Guid.NewGuid(), "Beta", false, 20, new DateTime(2023, 1, 1), -50);
        table.Rows.Add(Guid.NewGuid(), "Gamma", true, 5, new DateTime(2022, 6, 30), 150);
        grid.AddColumn("Name", "Customer", true, 80);
        grid.AddColumn("Active", "Active", true, 50);
        grid.AddColumn("Amount", "Amount", DataGridViewContentAlignment.MiddleRight, true, 60);
        grid.AddColumn("Born", "Born", true, 80);
        grid.AddColumn("Progress", "Progress", new ValueBarCell(), DataGridViewContentAlignment.MiddleLeft, string.Empty, true, 100);
        // This is set before DataSource because the grid takes the binding source only while the
        // signal names it, as the first test checks.
        grid.InterlockingSignal = "BindingSource";
        source = new BindingSource(table, null);
        grid.MainGrid.DataSource = source;
        grid.Dock = DockStyle.Fill;
        form.ClientSize = new Size(500, 200);
        form.Controls.Add(grid);
        form.Show();
        Ui.Wait(50);
    }

    public void Dispose()
    {
        form.Dispose();
    }

    private void Type(char key)
    {
        Ui.Call(grid.MainGrid, "OnKeyPress", new KeyPressEventArgs(key));
    }

    private void Press(Keys key)
    {
        Ui.Call(grid.MainGrid, "OnKeyDown", new KeyEventArgs(key));
    }

    private void Click(int column, int row)
    {
        var e = new DataGridViewCellMouseEventArgs(column, row, 2, 2, new MouseEventArgs(MouseButtons.Left, 1, 2, 2, 0));
        if (row < 0)
        {
            Ui.Call(grid.MainGrid, "OnColumnHeaderMouseClick", e);
        }
        else
        {
            // A row click is sent as a mouse-down at x 2 within the row's display rectangle, which
            // falls in the row header at the grid's left edge. The grid's own hit test then finds
            // the header. The cell event arguments built above go unused for rows.
            var header = grid.MainGrid.GetRowDisplayRectangle(row, false);
            Ui.Call(grid.MainGrid, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 2, header.Y + 2, 0));
        }
    }

    private string[] Shown()
    {
        // Names come in the order of the source's list, so they reflect its current filter and
        // sort rather than the table's order.
        return source.List.Cast<DataRowView>().Select(row => (string)row["Name"]).ToArray();
    }

    private string Current()
    {
        return (string)((DataRowView)source.Current)["Name"];
    }

    private string[] Marked()
    {
        // SelectedRows is null when nothing is marked, so an empty array is used instead. Names
        // are sorted so checks don't depend on the order of marking.
        return (grid.SelectedRows ?? new DataRow[0]).Select(row => (string)row["Name"]).OrderBy(name => name).ToArray();
    }

    private bool Searching()
    {
        return Ui.Get<ToolStrip>(grid, "searchToolStrip").Visible;
    }

    /// <summary>
    /// Puts the text in the search box and lets the delay run out.
    /// </summary>
    private void Search(string text)
    {
        Ui.Get<EscapeTextBox>(grid, "mySearchBox").Text = text;
        // The wait must outlast the grid's search delay. The typing test sees the filter unchanged
        // right after a key and changed after 600 ms.
        Ui.Wait(600);
    }

    [Fact]
    public void ABindingSourceIsTakenOnlyWhileTheSignalSaysSo()
    {
        Assert.Same(source, grid.MainGrid.DataSource);
        Assert.Equal(3, grid.MainGrid.Rows.Count);
        using (var other = new LCGrid())
        {
            // A fresh grid without the signal drops the assignment, and a different signal value
            // drops it too.
            other.MainGrid.DataSource = new BindingSource(table, null);
            Assert.Null(other.MainGrid.DataSource);
            other.InterlockingSignal = "DataTable";
            other.MainGrid.DataSource = new BindingSource(table, null);
            Assert.Null(other.MainGrid.DataSource);
        }
    }

    [Fact]
    public void TypingSearchesTheCurrentColumnAndEscapeRestoresTheFilterAndRow()
    {
        // A filter already on the source must survive the search: it is combined in brackets with
        // the search term and put back on escape.
        source.Filter = "Amount > 0";
        Type('a');
        Assert.True(Searching());
        Assert.Equal(new[] { "Alpha", "Beta", "Gamma" }, Shown());
        Ui.Wait(600);
        // The first key searches the current column, Name, by prefix. DataView's Like ignores case
        // by default, so 'a%' matches Alpha alone.
        Assert.Equal("( Amount > 0 ) and Name Like 'a%'", source.Filter);
        Assert.Equal(new[] { "Alpha" }, Shown());

        grid.FullText = true;
        Search("mm");
        Assert.Equal(new[] { "Gamma" }, Shown());

        var box = Ui.Get<EscapeTextBox>(grid, "mySearchBox");
        // Escape in the box closes the search and puts back the earlier filter. Gamma, which was
        // current during the search, stays the current row.
        Ui.Call(box.TextBox, "OnKeyDown", new KeyEventArgs(Keys.Escape));
        Assert.False(Searching());
        Assert.Equal("Amount > 0", source.Filter);
        Assert.Equal(3, source.Count);
        Assert.Equal("Gamma", Current());
    }

    [Fact]
    public void SearchFiltersABoolANumberAndADateAndTheCloseButtonEndsIt()
    {
        // Index 1 is Active, a bool column, so the typed t becomes Active = true rather than a
        // Like. Text that isn't a bool leaves the same rows shown.
        grid.SetColumnIndex(1);
        Type('t');
        Ui.Wait(600);
        Assert.Equal("Active = true", source.Filter);
        Assert.Equal(new[] { "Alpha", "Gamma" }, Shown());
        Search("maybe");
        Assert.Equal(new[] { "Alpha", "Gamma" }, Shown());
        Ui.Get<ToolStripButton>(grid, "btnCloseSearch").PerformClick();
        Assert.False(Searching());

        // Index 2 is Amount, so 20 matches only Beta. Index 3 is Born, which is searched with a
        // date in the current culture's short format.
        grid.SetColumnIndex(2);
        Type('2');
        Search("20");
        Assert.Equal(new[] { "Beta" }, Shown());
        Ui.Get<ToolStripButton>(grid, "btnCloseSearch").PerformClick();

        grid.SetColumnIndex(3);
        Type('2');
        Search(new DateTime(2024, 3, 5).ToShortDateString());
        Assert.Equal(new[] { "Alpha" }, Shown());
    }

    [Fact]
    public void SortingKeepsTheCurrentRowAndASecondHeaderClickReverses()
    {
        // Beta is current before the sort, and the Amount sort gives 20, 10, 5. Beta must stay
        // current afterwards.
        source.Position = 1;
        grid.SortColumn("Amount", ListSortDirection.Descending);
        Assert.Equal(new[] { "Beta", "Alpha", "Gamma" }, Shown());
        Assert.Equal("Beta", Current());
        Assert.Equal(SortOrder.Descending, grid.MainGrid.Columns["Amount"].HeaderCell.SortGlyphDirection);

        // The first click on the Name header gives a descending order, and the second reverses it.
        // The grid then reports Name ascending, and Beta is still current.
        Click(0, -1);
        Assert.Equal(new[] { "Gamma", "Beta", "Alpha" }, Shown());
        Click(0, -1);
        Assert.Equal(new[] { "Alpha", "Beta", "Gamma" }, Shown());
        Assert.Equal("Name", grid.SortedColumnName);
        Assert.Equal(ListSortDirection.Ascending, grid.SortStyle);
        Assert.Equal("Beta", Current());
    }

    [Fact]
    public void RowsAreMarkedByHeaderClickShiftArrowInsertSpacePlusAndMinus()
    {
        // Marking needs AllowSelectRows, and Insert and Space each need their own switch as well.
        grid.AllowSelectRows = true;
        grid.AllowInsertKeyForSelectRows = true;
        grid.AllowSpaceBarKeyForSelectRows = true;
        var changes = 0;
        grid.SelectionRowsChanged += (sender, e) => changes++;

        Click(-1, 2);
        Assert.Equal(new[] { "Gamma" }, Marked());
        source.Position = 0;
        Press(Keys.Shift | Keys.Down);
        Assert.Equal(new[] { "Alpha", "Gamma" }, Marked());
        source.Position = 0;
        // Insert toggles the current row, which unmarks Alpha, and moves on to Beta, which Space
        // then marks. The four changes counted are the four actions so far.
        Press(Keys.Insert);
        Assert.Equal(new[] { "Gamma" }, Marked());
        Assert.Equal("Beta", Current());
        Press(Keys.Space);
        Assert.Equal(new[] { "Beta", "Gamma" }, Marked());
        Assert.Equal(2, grid.SelectedCount);
        Assert.Equal(4, changes);

        // Plus marks all three rows. Minus asks first: answering No leaves all three marked, while
        // Yes clears them and leaves SelectedRows null.
        Type('+');
        Assert.Equal(3, grid.SelectedCount);
        var asked = Ui.Answer(() => Type('-'), Ui.Result(DialogResult.No));
        Assert.Single(asked);
        Assert.Equal(3, grid.SelectedCount);
        Ui.Answer(() => Type('-'), Ui.Result(DialogResult.Yes));
        Assert.Null(grid.SelectedRows);
    }

    [Fact]
    public void TheColumnMenuShowsAllColumnsAndThePickerAppliesTheChecks()
    {
        grid.MainGrid.Columns["Born"].Visible = false;
        Ui.Get<ToolStripMenuItem>(grid, "mnuShowAllColumns").PerformClick();
        Assert.True(grid.MainGrid.Columns["Born"].Visible);

        grid.AlwaysVisibleColNames.Add("Name");
        grid.MainGrid.Columns["Active"].Visible = false;
        var listed = new string[0];
        // The picker lists every column by caption, checked when visible. Unchecking Customer has
        // no effect because Name is in AlwaysVisibleColNames. Checking Active shows it, and
        // unchecking Amount hides it.
        Ui.Answer(() => grid.ShowSelectColumns(), picker =>
        {
            var list = Ui.Get<CheckedListBox>(picker, "checkedListBox");
            listed = list.Items.Cast<object>().Select(item => list.GetItemText(item) + (list.GetItemChecked(list.Items.IndexOf(item)) ? "+" : "-")).ToArray();
            list.SetItemChecked(0, false);
            list.SetItemChecked(1, true);
            list.SetItemChecked(2, false);
            Ui.Get<ToolStripButton>(picker, "toolStripButton1").PerformClick();
        });

        Assert.Equal(new[] { "Customer+", "Active-", "Amount+", "Born+", "Progress+" }, listed);
        Assert.True(grid.MainGrid.Columns["Name"].Visible);
        Assert.True(grid.MainGrid.Columns["Active"].Visible);
        Assert.False(grid.MainGrid.Columns["Amount"].Visible);
    }

    [Fact]
    public void CopyTakesTheVisibleColumnsInScreenOrderAndTheSelectedOrShownRows()
    {
        // Only Name and Amount remain visible. Display index 4 puts Name after Amount, so the copy
        // follows screen order rather than column order.
        foreach (var name in new[] { "Active", "Born", "Progress" })
        {
            grid.MainGrid.Columns[name].Visible = false;
        }
        grid.MainGrid.Columns["Name"].DisplayIndex = 4;
        source.Filter = "Amount > 5";
        grid.SortColumn("Name", ListSortDirection.Descending);
        var line = Environment.NewLine;

        grid.CopyToClipboard();
        Assert.Equal("Amount\tCustomer" + line + "20\tBeta" + line + "10\tAlpha" + line, Clipboard.GetText());

        grid.AllowSelectRows = true;
        // Once a row is marked, only marked rows are copied. After the descending Name sort, row 1
        // is Alpha.
        Click(-1, 1);
        grid.CopyToClipboard();
        Assert.Equal("Amount\tCustomer" + line + "10\tAlpha" + line, Clipboard.GetText());
    }

    [Fact]
    public void EnterMovesRightAndRaisesTheEndOfGridEventAtTheLastCell()
    {
        grid.MainGrid.Columns["Active"].Visible = false;
        var ends = 0;
        grid.AfterEnterKeyPressInEndOfGrid += (sender, e) => ends++;

        Press(Keys.Return);
        Assert.Equal(0, grid.MainGrid.CurrentCell.ColumnIndex);
        Assert.Equal("Alpha", Current());
        grid.UseMoveCursorRightAfterEnterKeyPress = true;
        Press(Keys.Return);
        // With the switch on, Enter skips the hidden Active column and moves from 0 to 2 on the
        // same row.
        Assert.Equal(2, grid.MainGrid.CurrentCell.ColumnIndex);
        Assert.Equal("Alpha", Current());
        source.Position = 2;
        // At the last row and last column, Enter raises the end-of-grid event once.
        grid.SetColumnIndex(4);
        Press(Keys.Return);
        Assert.Equal(1, ends);
    }

    [Fact]
    public void ValueBarPaintsInsideTheCellForAPositiveANegativeAndAPast100Value()
    {
        var positive = Color.FromArgb(141, 228, 137).ToArgb();
        var negative = Color.FromArgb(255, 106, 106).ToArgb();
        var cell = grid.MainGrid.Rows[1].Cells["Progress"];
        Func<int, Bitmap> paint = value =>
        {
            var bitmap = new Bitmap(120, 20);
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                Ui.Call(cell, "Paint", graphics, new Rectangle(0, 0, 120, 20), new Rectangle(0, 0, 100, 20), 1, DataGridViewElementStates.Visible,
                    value, null, string.Empty, grid.MainGrid.DefaultCellStyle, new DataGridViewAdvancedBorderStyle(), DataGridViewPaintParts.All);
            }
            return bitmap;
        };

        // Paint is called on a 120 by 20 bitmap with a 100-pixel cell at x 0, so x is a percent of
        // the cell. At 50, x 40 lies inside the bar and x 60 outside it. -50 draws the negative
        // colour. 150 reaches x 90 but not x 105, so the bar stays inside the cell.
        Assert.Equal(positive, paint(50).GetPixel(40, 17).ToArgb());
        Assert.NotEqual(positive, paint(50).GetPixel(60, 17).ToArgb());
        Assert.Equal(negative, paint(-50).GetPixel(40, 17).ToArgb());
        Assert.Equal(positive, paint(150).GetPixel(90, 17).ToArgb());
        Assert.NotEqual(positive, paint(150).GetPixel(105, 17).ToArgb());
    }
}
