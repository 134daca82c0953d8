/*
 * Lets the user pick which columns of an LCGrid's MainGrid are shown. The constructor builds the
 * designer controls, then fills a checked list with one entry per grid column, checked when that
 * column is visible. The ItemCheck handler refuses to uncheck any entry whose column name is in
 * the supplied list. The first toolbar button copies every entry's checked state back onto the
 * column it came from and closes with OK, while the second closes with Cancel and leaves the grid
 * unchanged. The index given at construction is only stored and handed back by GetColumnIndex.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace lcdgv
{
	internal sealed partial class ColumnPickerForm : Form
	{
		private LCGrid grid;

		private System.ComponentModel.IContainer components;

		private ToolStrip toolStrip;

		private ToolStripButton toolStripButton1;

		private ToolStripButton toolStripButton2;

		private CheckedListBox checkedListBox;

		/// <summary>
		/// Returned unchanged by GetColumnIndex; nothing else in the form reads or changes it.
		/// </summary>
		private int indexValue;

		/// <summary>
		/// Names of columns whose entries CheckedListBoxItemCheck keeps checked; it is matched
		/// against each item's Name, so it must hold column Names, not header captions.
		/// </summary>
		private List<string> columns;

		public ColumnPickerForm(LCGrid grid, int index, List<string> columns)
		{
			// Must run before Setup(columns), which adds items to checkedListBox.
			this.InitializeComponent();
			this.grid = grid;
			this.Setup(index);
			this.Setup(columns);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Keeps the column to return to.
		/// </summary>
		private void Setup(int index)
		{
			this.indexValue = index;
		}

		/// <summary>
		/// Keeps the columns that must stay visible and lists the grid's columns by caption,
		/// checked when visible.
		/// </summary>
		private void Setup(List<string> columns)
		{
			this.columns = columns;
			foreach (DataGridViewColumn dgc in this.grid.MainGrid.Columns)
			{
				ColumnCheckObject item = new ColumnCheckObject();
				item.Name = dgc.Name;
				item.Caption = dgc.HeaderText;
				// The column's position in MainGrid.Columns, which ToolStripButton1Click uses to
				// find the column again.
				item.Index = dgc.Index;
				this.checkedListBox.Items.Add(item, dgc.Visible);
			}
		}

		/// <summary>
		/// The column to return to.
		/// </summary>
		public int GetColumnIndex()
		{
			return this.indexValue;
		}

		private void CheckedListBoxItemCheck(object sender, ItemCheckEventArgs e)
		{
			// A column that must stay visible can't be unchecked.
			if (e.NewValue == CheckState.Unchecked && this.columns.Contains(((ColumnCheckObject)this.checkedListBox.Items[e.Index]).Name))
			{
				e.NewValue = CheckState.Checked;
			}
		}

		private void ToolStripButton1Click(object sender, EventArgs e)
		{
			for (int i = 0; i < this.checkedListBox.Items.Count; i++)
			{
				// Each item carries its own column Index, so a column whose name is in the columns
				// list stays visible here because its item can never become unchecked.
				this.grid.MainGrid.Columns[((ColumnCheckObject)this.checkedListBox.Items[i]).Index].Visible = this.checkedListBox.GetItemChecked(i);
			}
			// Setting DialogResult on a form shown with ShowDialog closes it and returns this
			// result to the caller.
			this.DialogResult = DialogResult.OK;
		}

		private void ToolStripButton2Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

        /// <summary>
        /// 컬럼별로 구분짓기위해 별도로 struct를 생성하였다
        /// </summary>
        private struct ColumnCheckObject
        {
            private string m_name;

            private string m_caption;

            private int m_index;

            public string Name
            {
                get
                {
                    return this.m_name;
                }
                set
                {
                    this.m_name = value;
                }
            }

            public string Caption
            {
                get
                {
                    return this.m_caption;
                }
                set
                {
                    this.m_caption = value;
                }
            }

            public int Index
            {
                get
                {
                    return this.m_index;
                }
                set
                {
                    this.m_index = value;
                }
            }
        }
	}
}
