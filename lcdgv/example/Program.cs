/*
 * Builds a four-row table and shows it in an LCGrid that fills a form, with a Name column and a
 * Progress column drawn as value bars. The rows include a negative value and a value past 100, so
 * the bar's edge cases appear. Rows can be marked.
 */
using System;
using System.Data;
using System.Windows.Forms;
using lcdgv;

namespace Example
{
	/// <summary>
	/// A form that shows an LCGrid on a small table.
	/// </summary>
	internal static class Program
	{
		[STAThread]
		private static void Main()
		{
			DataTable table = new DataTable();
			table.Columns.Add( "gid", typeof( Guid ) );
			table.Columns.Add( "Name", typeof( string ) );
			table.Columns.Add( "Progress", typeof( int ) );
			table.Rows.Add( Guid.NewGuid(), "Alpha", 25 );
			table.Rows.Add( Guid.NewGuid(), "Beta", 80 );
			table.Rows.Add( Guid.NewGuid(), "Gamma", -40 );
			table.Rows.Add( Guid.NewGuid(), "Delta", 120 );

			LCGrid grid = new LCGrid();
			grid.Dock = DockStyle.Fill;
			grid.AllowSelectRows = true;
			grid.AddColumn( "Name", "Name", true, 160 );
			grid.AddColumn( "Progress", "Progress", new ValueBarCell(), DataGridViewContentAlignment.MiddleLeft, string.Empty, true, 200 );
			// LCGrid takes a BindingSource only while InterlockingSignal says so.
			grid.InterlockingSignal = "BindingSource";
			// The order matters here: if this assignment came before the signal, the grid would
			// drop it and stay empty, as GridTests shows with a second grid whose DataSource stays
			// null.
			grid.MainGrid.DataSource = new BindingSource( table, null );

			Form form = new Form();
			form.Text = "LCGrid example";
			form.ClientSize = new System.Drawing.Size( 420, 200 );
			form.Controls.Add( grid );
			Application.Run( form );
		}
	}
}
