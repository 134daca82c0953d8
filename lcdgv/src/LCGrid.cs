/*
 * Wraps a custom DataGridView, bound through a BindingSource to DataTable rows, and adds a pop-up
 * search bar, programmatic column sorting that keeps the current row, a set of marked rows keyed
 * by a Guid column, custom painting for current and marked rows, a column picker and Enter-key
 * moves across visible columns. Data is taken only when the grid's DataSource is set to a
 * BindingSource while InterlockingSignal equals "BindingSource"; DataSourceChanged then stores it
 * in _bs and creates the marked-row dictionary, which most other members read. Typing in the grid
 * opens the search bar. A 400 ms timer, restarted on every text change, runs SetSearch, which ANDs
 * a column condition onto the filter saved when the bar opened, and CloseSearch puts that filter
 * back. Selection, scrolling, sorting and end-of-grid Enter raise the public events, which get
 * empty default handlers in the constructor so that Invoke always has a target.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Globalization;

namespace lcdgv {
	public class LCGrid : UserControl {
		/// <summary>
		/// Raised by ToggleSelectedRow and UnSelectAllRows each time the marked set changes;
		/// SelectAllRows raises it once for the clear and once more for every row it adds.
		/// </summary>
		public event EventHandler SelectionRowsChanged;
		/// <summary>
		/// Raised when the BindingSource position changes, after a search filter is applied and
		/// after the search bar is closed.
		/// </summary>
		public event EventHandler ScrollDataChanged;
		/// <summary>
		/// Raised at the end of every SortMe call, including when setting the sort threw and was
		/// swallowed.
		/// </summary>
		public event EventHandler Sorted;
		/// <summary>
		/// Raised only when Enter is pressed with UseMoveCursorRightAfterEnterKeyPress on, at least
		/// one row, and the current cell in both the last visible column and the last displayed
		/// row.
		/// </summary>
		public event EventHandler AfterEnterKeyPressInEndOfGrid;

		#region Private declarations
		/// <summary>
		/// DataGridViewPaint invalidates a row once when it becomes the current row and records it
		/// here; DataGridOnCellEnter repaints this row so its current-row colors are cleared when
		/// the cursor leaves.
		/// </summary>
		private int PreviousRow; //For use with CellPaiting events
		/// <summary>
		/// Back color of a marked current row, and selection color of the current cell when its row
		/// is not marked.
		/// </summary>
		private Color SelectionColor = Color.FromArgb( 0, 32, 96 );
		/// <summary>
		/// Back color of an unmarked current row, and selection color of the current cell when its
		/// row is marked.
		/// </summary>
		private Color FullRowColor = Color.FromArgb( 176, 196, 222 );
		private Color ZebraColor = Color.WhiteSmoke;
		/// <summary>
		/// Column index restored after searching, sorting or closing the column picker; -1 until
		/// one of those records a position.
		/// </summary>
		private int SelectedColPosition = -1;
		/// <summary>
		/// Set only in DataSourceChanged; it stays null until a BindingSource is accepted, and
		/// search, sort, copy and keyboard marking all read it.
		/// </summary>
		private BindingSource _bs;
		/// <summary>
		/// Debounce timer: each text change restarts it, and OnTimedEvent turns it off before it
		/// runs the search, so each pause in typing gives one filter.
		/// </summary>
		private Timer tmDelay;
		private string SearchColName;
		private Type SearchColType;
		/// <summary>
		/// Filter that was active when the search bar opened; SetSearch wraps it in parentheses and
		/// ANDs the search term onto it, and CloseSearch restores it.
		/// </summary>
		private string OldFilter;
		/// <summary>
		/// Keeps OldFilter from being overwritten with the search filter itself when OpenSearch
		/// runs again while the bar is already showing.
		/// </summary>
		private bool bSearchBoxIsOpened;
		/// <summary>
		/// DataSourceChanged discards any DataSource assigned while this is not exactly
		/// "BindingSource".
		/// </summary>
		private string _InterlockingSignal;
		/// <summary>
		/// Marked rows keyed by the Guid in the PrimaryGUIDKeyName column; a new empty dictionary
		/// is made for each accepted data source, so marks never carry over.
		/// </summary>
		private Dictionary<Guid, DataRow> dicSelectedRows;
		private ListSortDirection tSortStyle;
		private bool bVisibleFullTextButton = true;
		private bool bVisibleSearchColumnCaption = true;
		private bool bAllowSortColumns = true;
		private bool bAllowSearch = true;
		private bool bAllowSelectColumns = true;
		/// <summary>
		/// While false, KeyPress uses keystrokes for row marking and quick search instead of cell
		/// editing.
		/// </summary>
		private bool bAllowUserEditCells;

		private IContainer components;
		private ToolStrip searchToolStrip;
		private ToolStripLabel mySearchCaption;
		private ToolStripButton btnCloseSearch;
		private EscapeTextBox mySearchBox;
		private ToolStripButton btnFullText;
		private ContextMenuStrip mShowColumns;
		private ToolStripMenuItem mnuSelectColumns;
		private ToolStripSeparator mnuSeparator;
		private ToolStripMenuItem mnuShowAllColumns;
		#endregion
		
		#region Public declarations
		public MyDataGridView dgwMain;

		/// <summary>
		/// InitializeComponent must run first, because the timer joins its components container and
		/// the handlers below are attached to controls it creates.
		/// </summary>
		public LCGrid() {
			InitializeComponent();
			PrimaryGUIDKeyName = "gid";
			// Owned by components, so Dispose also disposes the timer.
			tmDelay = new Timer( components );
			tmDelay.Interval = 400;
			tmDelay.Enabled = false;
			tmDelay.Tick += new EventHandler( OnTimedEvent );
			mySearchBox.AddEscapeHandler( new EventHandler( MySearchCloseOnClick ) );
			searchToolStrip.Visible = false;
			dgwMain.AutoGenerateColumns = false;
			bSearchBoxIsOpened = false;
			AllowRowHeaderClickForSelectRows = true;
			AllowInsertKeyForSelectRows = false;
			AllowSpaceBarKeyForSelectRows = false;
			AlwaysVisibleColNames = new List<string>();
			this.Enter += new EventHandler( MainGridEnter );
			// Every later Invoke on these events depends on these subscriptions; without them,
			// raising an event with no outside subscriber would throw a NullReferenceException.
			SelectionRowsChanged += new EventHandler( DefaultSelectionRowsChanged );
			ScrollDataChanged += new EventHandler( DefaultScrollDataChanged );
			Sorted += new EventHandler( DefaultSorted );
			AfterEnterKeyPressInEndOfGrid += new EventHandler( DefaultAfterEnterKeyPressInEndOfGrid );
			dgwMain.Font = this.Font;
			// Overrides the designer's row height of 18.
			dgwMain.RowTemplate.Height = 22;
		}

		/// <summary>
		/// The setter casts, so assigning a grid that is not a MyDataGridView throws
		/// InvalidCastException.
		/// </summary>
		public DataGridView MainGrid {	// Main control where all the grid work is done
			get { return dgwMain; }
			set { dgwMain = (MyDataGridView) value; }
		}
		/// <summary>
		/// Backed by the toggle button's checked state; when checked, string searches match
		/// anywhere in the value, otherwise only at its start.
		/// </summary>
		public bool FullText {
			get { return btnFullText.Checked; }
			set { btnFullText.Checked = value; }
		}
		/// <summary>
		/// Gates every way of marking rows; while false, SelectedCount reports 0 even if the
		/// dictionary holds entries.
		/// </summary>
		public bool AllowSelectRows { get; set; }
		/// <summary>
		/// Name of the column holding each row's Guid key; painting, marking, sorting and
		/// search-close code casts its value straight to Guid.
		/// </summary>
		public string PrimaryGUIDKeyName { get; set; }
		/// <summary>
		/// Base color of the alpha-155 overlay drawn on marked rows; SetDefaultRowsColors resets it
		/// to the grid background whenever any color property or SetGridSimpleColors runs.
		/// </summary>
		public Color CustomBackColorSelection { get; set; }
		public bool AllowRowHeaderClickForSelectRows { get; set; }
		public bool AllowInsertKeyForSelectRows { get; set; }
		public bool AllowSpaceBarKeyForSelectRows { get; set; }
		public Color SelectionGridColor {
			get { return SelectionColor; }
			set 
			{ 
				SelectionColor = value;
				SetDefaultRowsColors();
			}
		}
		/// <summary>
		/// Also becomes the grid's built-in selection back color, with white text.
		/// </summary>
		public Color FullRowGridColor {
			get { return FullRowColor; }
			set 
			{ 
				FullRowColor = value;
				dgwMain.DefaultCellStyle.SelectionBackColor = value; 
				dgwMain.DefaultCellStyle.SelectionForeColor = Color.White;
				SetDefaultRowsColors();
			}
		}
		public Color ZebraGridColor {
			get { return ZebraColor; }
			set { 
				ZebraColor = value; 
				SetDefaultRowsColors();
			}
		}
		/// <summary>
		/// When true, an unmarked current row takes its cell's fore color as the back color, unless
		/// that color is ControlText or Black, and its text turns white.
		/// </summary>
		public bool UseSimpleBackColor { get; set; }
		public bool VisibleFullTextButton {
			get { return bVisibleFullTextButton; }
			set {
				bVisibleFullTextButton = value;
				btnFullText.Visible = bVisibleFullTextButton;
			}
		}
		public bool VisibleSearchColumnCaption {
			get { return bVisibleSearchColumnCaption; }
			set {
				bVisibleSearchColumnCaption = value;
				mySearchCaption.Visible = bVisibleSearchColumnCaption;
			}
		}
		public bool AllowSortColumns {
			get { return bAllowSortColumns; }
			set { bAllowSortColumns = value; }
		}
		public bool AllowSearch {
			get { return bAllowSearch; }
			set { bAllowSearch = value; }
		}
		public bool AllowSelectColumns {
			get { return bAllowSelectColumns; }
			set { bAllowSelectColumns = value; }
		}
		/// <summary>
		/// Maps true to EditOnKeystrokeOrF2 with ReadOnly off, and false to EditProgrammatically
		/// with ReadOnly on.
		/// </summary>
		public bool AllowUserEditCells {
			get { return bAllowUserEditCells; }
			set {
				bAllowUserEditCells = value;
				dgwMain.ReadOnly = !bAllowUserEditCells;
				dgwMain.EditMode = bAllowUserEditCells ? DataGridViewEditMode.EditOnKeystrokeOrF2 : DataGridViewEditMode.EditProgrammatically;
			}
		}
		public bool UseClasicDataGridViewMouseWheel { 
            get {
                return dgwMain.ClasicDataGridViewMouseWheel;
            }
            set {
                dgwMain.ClasicDataGridViewMouseWheel = value;
            }
        }
		/// <summary>
		/// When false, Enter in the grid is swallowed; when true, it walks right through the
		/// visible columns and wraps to the next row.
		/// </summary>
		public bool UseMoveCursorRightAfterEnterKeyPress { get; set; }
		/// <summary>
		/// Handed to ColumnPickerForm each time the picker opens.
		/// </summary>
		public List<string> AlwaysVisibleColNames { get; set; }
		public string InterlockingSignal {
			get { return _InterlockingSignal; }
			set { _InterlockingSignal = value; }
		}
		#endregion

		#region Public methods and functions
		/// <summary>
		/// Counts the marked rows only while AllowSelectRows is true; otherwise returns 0.
		/// </summary>
		public int SelectedCount {
			get {
				int iQtty = 0;
				if (AllowSelectRows)
						iQtty = dicSelectedRows.Count;
				return iQtty;
			}
		}
		/// <summary>
		/// Returns null rather than an empty array when nothing is marked. Rows come in the
		/// dictionary's enumeration order, not grid order.
		/// </summary>
		public DataRow[] SelectedRows {
			get {
				if (SelectedCount < 1) return null;
				DataRow[] drRows = new DataRow[SelectedCount];
				int iPos = 0;
				foreach (KeyValuePair<Guid, DataRow> kp in dicSelectedRows) {
					drRows[iPos] = kp.Value;
					iPos += 1;
				}
				return drRows;
			}
		}
		/// <summary>
		/// Empty until a sort succeeds; it holds the column Name used in the BindingSource sort
		/// string.
		/// </summary>
		public string SortedColumnName {
			get { return tSortColName; }
		}
		private void SortedColumnName_Set( string value ) {
			tSortColName = value;
		}
		private string tSortColName = string.Empty;
		public ListSortDirection SortStyle {
			get { return tSortStyle; }
		}
		private void SortStyle_Set( ListSortDirection value ) { tSortStyle = value; }

		/// <summary>
		/// Any exception, such as a missing current cell, leaves both outputs false. Rows are
		/// judged against the displayed window, not the whole data set.
		/// </summary>
		public void IsLastVisibleRC( out bool IsLastVisibleRow, out bool IsLastVisibleCol ) {
			IsLastVisibleRow = false;
			IsLastVisibleCol = false;
			try {
				DataGridViewColumnCollection DataGridColumns = dgwMain.Columns;
				//Col
				DataGridViewColumn LastDisplayedColumn = DataGridColumns.GetLastColumn( DataGridViewElementStates.Visible, DataGridViewElementStates.None );
				// Mono gives no column here; the visible column last on screen stands in.
				if ( LastDisplayedColumn == null )
					foreach ( DataGridViewColumn dgc in DataGridColumns )
						if ( dgc.Visible && ( LastDisplayedColumn == null || dgc.DisplayIndex > LastDisplayedColumn.DisplayIndex ) )
							LastDisplayedColumn = dgc;
				// Compares column Index values, while the last column itself was chosen by display
				// position.
				IsLastVisibleCol = LastDisplayedColumn.Index == dgwMain.CurrentCell.ColumnIndex;
				//Row
				int DisplayRowQtty = dgwMain.DisplayedRowCount( true ); // visible rows of the control not the complete Rows
				// Mono keeps no FirstDisplayedCell; the first shown scrolling row stands in.
				int FirstDisplayedRow = ( dgwMain.FirstDisplayedCell != null ) ? dgwMain.FirstDisplayedCell.RowIndex : dgwMain.FirstDisplayedScrollingRowIndex;
				// DisplayedRowCount(true) counts a partly shown row, so with first displayed row
				// 10 and 6 rows counted, the last displayed row is 15, and the current row must be
				// 15 to count as last.
				int LastDisplayedRow  = FirstDisplayedRow + DisplayRowQtty - 1;
				IsLastVisibleRow = LastDisplayedRow == dgwMain.CurrentCell.RowIndex;
			} catch {}
		}
		/// <summary>
		/// True only when the current cell sits in both the last visible column and the last
		/// displayed row.
		/// </summary>
		public bool IsEndOfGrid() {
 				bool IsLastVisibleRow; 
				bool IsLastVisibleCol;
				IsLastVisibleRC ( out IsLastVisibleRow, out IsLastVisibleCol );
				if ( IsLastVisibleRow )
					return IsLastVisibleCol ;
			return false;
		}
		/// <summary>
		/// Display index where MoveCursorToFirstVisibleCol starts scanning; 0 unless a caller sets
		/// it.
		/// </summary>
		public int FirstVisibleDisplayIndexForMoveCursor { get; set; }
		/// <summary>
		/// Changes the backing fields directly, then sets the grid's selection style and turns on
		/// UseSimpleBackColor.
		/// </summary>
		public void SetGridSimpleColors() {
			SelectionColor = Color.SteelBlue;
			FullRowColor = Color.Navy;
			dgwMain.DefaultCellStyle.SelectionBackColor = FullRowColor;
			dgwMain.DefaultCellStyle.SelectionForeColor = Color.White;
			ZebraColor = Color.White;
			UseSimpleBackColor = true;
			SetDefaultRowsColors();
		}
		/// <summary>
		/// Current cell's column index, or -1 when there is no current cell.
		/// </summary>
		public int GetLastColumnPosition() {
			int iRetVal = -1;
			if ( dgwMain.CurrentCell != null )
				iRetVal = dgwMain.CurrentCell.ColumnIndex;
			return iRetVal;
		}
		/// <summary>
		/// Case-insensitive match on column Name that returns the first hit, or -1; a null ColName
		/// throws.
		/// </summary>
		public int GetColumnIndexByName( string ColName ) {
			int iRetVal = -1;
			ColName = ColName.ToLower();
			if ( dgwMain.Columns.Count > 0 ) {
				foreach ( DataGridViewColumn dgc in dgwMain.Columns ) {
					if ( dgc.Name.ToLower() == ColName ) {
						iRetVal = dgc.Index;
						break;
					}
				}
			}
			return iRetVal;
		}
		/// <summary>
		/// Writes tab-separated text with a header line, then one line per row, using the visible
		/// columns in display order. A temporary DataTable sorts the columns by DisplayIndex. Each
		/// value is read from the DataRow by column Name, so every visible column's Name must be a
		/// column of the source table.
		/// </summary>
		public void CopyToClipboard() {
			char iSeparator = '\t';
			bool FirstTime = true;
			DataTable dtCols = new DataTable();
			dtCols.Columns.Add( "DisplayIndex", typeof( int ) );
			dtCols.Columns.Add( "HeaderText", typeof( string ) );
			dtCols.Columns.Add( "Name", typeof( string ) );
			foreach (DataGridViewColumn dgc in dgwMain.Columns) {
				if ( dgc.Visible ) {
					DataRow dr = dtCols.NewRow();
					dr["DisplayIndex"] = dgc.DisplayIndex;
					dr["HeaderText"] = dgc.HeaderText;
					dr["Name"] = dgc.Name;
					dtCols.Rows.Add( dr );
				}
			}
			DataRow[] drSortCols = dtCols.Select( string.Empty, "DisplayIndex" );
			StringBuilder sb = new StringBuilder();
			//Add Header Text
			FirstTime = true;
			foreach ( DataRow drh in drSortCols ) {
				if ( !FirstTime ) sb.Append( iSeparator );
				sb.Append( drh["HeaderText"].ToString() );
				FirstTime = false;
			}
			sb.AppendLine();
			//Get Rows
			DataRow[] drRows;
			// Marked rows take precedence, in SelectedRows order, and ignore the current filter.
			if ( SelectedCount > 0 ) 
				drRows = SelectedRows; 
			else {
				// DisplayList
				string strViewOrder = string.Empty;
				if ( !string.IsNullOrEmpty( SortedColumnName ) )
					strViewOrder = string.Format( "{0} {1}", SortedColumnName, ( SortStyle == ListSortDirection.Ascending ) ? "ASC" : "DESC" );
				// Without a selection the rows the grid filter shows are copied, in the current
				// sort order. Assumes the source is a DataTable.
				drRows = ( _bs.DataSource as DataTable ).Select( _bs.Filter, strViewOrder );//Order always
			}
			//Add Rows
			foreach ( DataRow dr in drRows ) {
				// Reset for each row so that no row line starts with a tab.
				FirstTime = true;
				foreach ( DataRow drh in drSortCols ) {
					if ( !FirstTime ) sb.Append( iSeparator );
					sb.Append( dr[drh["Name"].ToString()].ToString() );
					FirstTime = false;
				}
				sb.AppendLine();
			}
			Clipboard.SetText( sb.ToString() );
		}
		/// <summary>
		/// Text-box column, top-left aligned, with no format string.
		/// </summary>
		public void AddColumn( string DataPropertyName, string HeaderText, 
			                   bool Visible, int Width )
		{
			AddColumn( DataPropertyName, HeaderText, new System.Windows.Forms.DataGridViewTextBoxCell(), 
				       System.Windows.Forms.DataGridViewContentAlignment.TopLeft, string.Empty, Visible, Width );
		}
		public void AddColumn( string DataPropertyName, string HeaderText, System.Windows.Forms.DataGridViewContentAlignment ColAlignment,
							   bool Visible, int Width )
		{
			AddColumn( DataPropertyName, HeaderText, new System.Windows.Forms.DataGridViewTextBoxCell(), ColAlignment, string.Empty, Visible, Width );
		}
		/// <summary>
		/// AutoGenerateColumns is off, so columns exist only through these calls. Name is set equal
		/// to DataPropertyName because sorting, search and copy all use Name as the data column
		/// name. The final SortMode is Programmatic, so header clicks sort only through
		/// DataGridOnColumnHeaderMouseClick.
		/// </summary>
		public void AddColumn( string DataPropertyName, string HeaderText, DataGridViewCell ColType, DataGridViewContentAlignment ColAlignment, 
													   string ColFormat, bool Visible, int Width)
		{											   
			DataGridViewColumn dgc = new DataGridViewColumn();
			dgc.SortMode = DataGridViewColumnSortMode.Automatic;
			dgc.Name = DataPropertyName;
			dgc.DataPropertyName =  DataPropertyName;
			dgc.HeaderText = HeaderText;
			dgc.CellTemplate = ColType;
			dgc.DefaultCellStyle.Alignment = ColAlignment;
			dgc.DefaultCellStyle.Format = ColFormat;
			dgc.Visible = Visible;
			dgc.Width = Width;
			dgc.SortMode = DataGridViewColumnSortMode.Programmatic;
			dgwMain.Columns.Add( dgc );									
		}
		/// <summary>
		/// Keeps the current row and moves to the given column. Out-of-range indexes are ignored,
		/// and exceptions such as having no current row are swallowed.
		/// </summary>
		public void SetColumnIndex( int ColumnIndex ) {
			try {
				if ( ColumnIndex >= 0 && ColumnIndex <= ( dgwMain.ColumnCount - 1 ) ) {
					DataGridViewCell myCell = dgwMain.Rows[dgwMain.CurrentRow.Index].Cells[ColumnIndex];
					dgwMain.CurrentCell = myCell;
				}
			} catch {}
		}
		public void SelectAll() {
			SelectAllRows();
		}
		
		public void UnSelectAll() {
			UnSelectAllRows();
		}
		
		public void CloseSearchBox() {
			CloseSearch();
		}
		/// <summary>
		/// Ignores unknown names; the direction comes from the caller rather than from toggling.
		/// </summary>
		public void SortColumn( string ColumnName, ListSortDirection SortStyle ) {
			if ( !AllowSortColumns ) return;
			int ColPos = GetColumnIndexByName( ColumnName );
			if ( ColPos != -1)
				SortMe( ColPos, SortStyle );
		}
		public void ShowSelectColumns() {
			OpenSelectColumnsWindow();
		}
		public void ShowSearchBox() {
			OpenSearch( string.Empty );
		}
		/// <summary>
		/// Scans display positions after the current one; for example, from display index 2, with 3
		/// hidden and 4 visible, the cursor goes to the column at 4. Nothing moves when no later
		/// column is visible. A current cell is needed, because index -1 would throw here.
		/// </summary>
		public void MoveCursorToNextVisibleCol() {
			//Search next visible column from actual position
			int iActualDisplayIndex = dgwMain.Columns[GetLastColumnPosition()].DisplayIndex;
			iActualDisplayIndex += 1; //Start with next one
			for ( int i = iActualDisplayIndex; i <= dgwMain.ColumnCount - 1; i++ ) {
				int iColIndex = GetColumnIndexByDisplayIndex( i );
				if ( dgwMain.Columns[iColIndex].Visible ) {
					SetColumnIndex( iColIndex );
					return;
				}
			}
		}
		/// <summary>
		/// Scans from FirstVisibleDisplayIndexForMoveCursor upward and stops at the first visible
		/// column.
		/// </summary>
		public void MoveCursorToFirstVisibleCol() {
			for ( int i = FirstVisibleDisplayIndexForMoveCursor; i <= dgwMain.ColumnCount - 1; i++ ) {
				int iColIndex = GetColumnIndexByDisplayIndex( i );
				if ( dgwMain.Columns[iColIndex].Visible ) {
					SetColumnIndex( iColIndex );
					return;
				}
			}
		}
		#endregion
		
		#region Private methods and functions
		/// <summary>
		/// Returns 0 rather than -1 when no column has that display index.
		/// </summary>
		private int GetColumnIndexByDisplayIndex( int DisplayIndex ) {
			int iRetVal = 0;
			foreach ( DataGridViewColumn dgc in dgwMain.Columns ) {
				if ( dgc.DisplayIndex == DisplayIndex ) {
					iRetVal = dgc.Index;
					break;
				}
			}
			return iRetVal;
		}
		/// <summary>
		/// Does nothing without columns, a current cell or AllowSearch. The search binds to the
		/// current cell's column: its HeaderText becomes the caption, its Name goes into the filter
		/// and its type chooses how the text is parsed.
		/// </summary>
		private void OpenSearch( string FilterText ) {
			if ( dgwMain.ColumnCount > 0 && dgwMain.CurrentCell != null && this.AllowSearch )
			{
				SelectedColPosition = GetLastColumnPosition();
				if ( !bSearchBoxIsOpened )
					OldFilter = _bs.Filter;
				mySearchCaption.Text = dgwMain.Columns[dgwMain.CurrentCell.ColumnIndex].HeaderText;
				SearchColName = dgwMain.Columns[dgwMain.CurrentCell.ColumnIndex].Name;
				SearchColType = dgwMain.Columns[dgwMain.CurrentCell.ColumnIndex].ValueType;
				// Mono leaves a bound column's ValueType empty; the bound field's type stands in.
				if ( SearchColType == null ) SearchColType = _bs.GetItemProperties( null )[SearchColName].PropertyType;
				mySearchBox.Text = FilterText;
				searchToolStrip.Visible = true;
				bSearchBoxIsOpened = true;
				mySearchBox.Focus();
				// Puts the caret after the seed character, so further typing appends to it.
				mySearchBox.SelectionStart = mySearchBox.Text.Length;
				// A seed character from KeyPress starts the delayed search; setting Text has
				// usually already restarted the timer through TextChanged.
				if ( !string.IsNullOrEmpty( FilterText ) ) {
					tmDelay.Enabled = false;
					tmDelay.Enabled = true;
				}
				else {
					mySearchBox.Focus();
				}
			}
		}
		/// <summary>
		/// Zebra color goes to the alternating-row style. The overlay color follows the grid
		/// background, discarding any CustomBackColorSelection set earlier.
		/// </summary>
		private void SetDefaultRowsColors() {
			CustomBackColorSelection = dgwMain.BackgroundColor;
			dgwMain.AlternatingRowsDefaultCellStyle.BackColor = ZebraColor;
		}
		#endregion
		
		#region Events
		/// <summary>
		/// Moves focus to the inner grid, so keys reach its handlers as soon as the control is
		/// entered.
		/// </summary>
		private void MainGridEnter( object sender, EventArgs e ) {
			dgwMain.Select();
		}
		private void MySearchCloseOnClick(object sender, EventArgs e)
		{
			CloseSearch();
		}
		/// <summary>
		/// One-shot: the timer is turned off first. The filter is applied only if the bar is still
		/// open, since CloseSearch may have run in the meantime.
		/// </summary>
		private void OnTimedEvent(object sender, EventArgs e)
		{
			tmDelay.Enabled = false;
			try {
				if ( searchToolStrip.Visible ) {
					SetSearch();
				}
			} catch {}
		}
		/// <summary>
		/// With OldFilter "Active = true", a string column Name and text ab, the result is "(
		/// Active = true ) and Name Like 'ab%'", or '%ab%' when FullText is on. Single quotes in
		/// the text are doubled.
		/// </summary>
		private void SetSearch() {
			string strValue = mySearchBox.Text.ToString();
			string strFilter = string.Empty;
			if ( !string.IsNullOrEmpty( OldFilter ) )
				strFilter = "( " + OldFilter + " ) and ";
			if ( SearchColType == typeof( string ) ) {
				if ( string.IsNullOrEmpty( strValue ) ) {
					// Empty text on a string column matches rows whose value is null or empty.
					strFilter += string.Format( "({0} IS NULL OR {0} Like '')and 1=1", SearchColName, SearchColName );
				} else {
					if ( FullText && !strValue.StartsWith( "%" ) ) strValue = "%" + strValue;
					if ( !strValue.EndsWith( "%" ) ) strValue += "%";
					strFilter += string.Format( "{0} Like '{1}'", SearchColName, strValue.Replace( "'", "''" ) );
				}
			} else if ( SearchColType == typeof( bool ) ) {
				if ( strValue.ToLower() == "t" || strValue.ToLower() == "true" )
					strValue = "true";
				else if ( strValue.ToLower() == "f" || strValue.ToLower() == "false" ) {
					strValue = "false";
				} else return;
				strFilter += string.Format( "{0} = {1}", SearchColName, strValue );
			} else if( SearchColType == typeof( decimal ) || 
					   SearchColType == typeof( int ) 
					 )
			{
				// A comma is turned into a dot so that "12,5" becomes the DataView literal 12.5.
				// Text that is not a number leaves the current filter as it is.
				decimal dValue;
				strValue = strValue.Replace( ",", "." );
				if ( !decimal.TryParse( strValue, NumberStyles.Number, CultureInfo.InvariantCulture, out dValue ) ) return;
				strFilter += string.Format( "{0} = {1}", SearchColName, dValue.ToString( CultureInfo.InvariantCulture ) );
			}
			else if ( SearchColType == typeof( DateTime ) ) {
				DateTime dtDate;
				if ( !DateTime.TryParse( strValue, out dtDate ) ) return;
				// Written as a #month/day/year# literal with no time part, so the row value must
				// equal midnight of that date. The text is parsed with the current culture.
				strValue = string.Format( "#{0}/{1}/{2}#", dtDate.Month.ToString(), dtDate.Day.ToString(), dtDate.Year.ToString() );
				strFilter += string.Format( "{0} = {1}", SearchColName, strValue );
			}
			// A filter the BindingSource rejects is swallowed, leaving the previous filter in
			// place. Otherwise the first row becomes current and the search column is reselected.
			try {
				this._bs.Filter = strFilter;
				if (_bs.Count > 0) _bs.MoveFirst();
				SetColumnIndex( SelectedColPosition );
				ScrollDataChanged.Invoke( this, null );
			} catch {}
		}
		/// <summary>
		/// Runs for each data cell. The current cell gets selection colors based on whether its row
		/// is marked, and the other cells of the current row get back colors. Each painted row's
		/// PrimaryGUIDKeyName value must be a Guid, or the cast throws. Marks are looked up even
		/// when AllowSelectRows is false.
		/// </summary>
		private void DataGridViewPaint( object sender, DataGridViewCellPaintingEventArgs e ) {
			if ( e.RowIndex >= 0 && e.ColumnIndex >= 0 && dgwMain.Enabled == true ) {
				bool isRowSelected = dicSelectedRows.ContainsKey( ( Guid ) ( ( dgwMain.Rows[e.RowIndex].DataBoundItem as DataRowView ).Row )[PrimaryGUIDKeyName] );
				// This condition is for cell selection
				if ( dgwMain.CurrentCell != null ) 
				{
					if ( ( e.RowIndex == dgwMain.CurrentCell.RowIndex ) &&
						 ( e.ColumnIndex == dgwMain.CurrentCell.ColumnIndex ) 
					   ) 
					{
						if ( isRowSelected ) {
							e.CellStyle.SelectionBackColor = FullRowColor;
							e.CellStyle.SelectionForeColor = Color.White;
						}
						else {
							e.CellStyle.SelectionBackColor = SelectionColor;
							e.CellStyle.SelectionForeColor = Color.White;
						}
					}
				}
				if ( dgwMain.CurrentCell != null && e.RowIndex == dgwMain.CurrentCell.RowIndex )
				{	
					// This condition is for FullRow Select
					if ( isRowSelected ) {
						e.CellStyle.BackColor = SelectionColor;
						e.CellStyle.ForeColor = Color.White;
					}
					else if ( UseSimpleBackColor )
					{
						if ( e.CellStyle.ForeColor == Color.FromKnownColor( KnownColor.ControlText ) ||
							 e.CellStyle.ForeColor == Color.Black ) 
						{
							e.CellStyle.BackColor = FullRowColor;
						}
						else
							e.CellStyle.BackColor = e.CellStyle.ForeColor;
						e.CellStyle.ForeColor = Color.White;
					}
					else
					{
						e.CellStyle.BackColor = FullRowColor;
					}
					// A current row is invalidated once when it is reached, so that its cells
					// already painted get these colors. Recording it stops the repaint from
					// invalidating the row again.
					if ( e.RowIndex != PreviousRow ) {
						this.dgwMain.InvalidateRow( e.RowIndex );
						PreviousRow = e.RowIndex;
					}
				}
			}
		}
		/// <summary>
		/// Marked rows only: draws a box in the row header with gray top and left lines and white
		/// bottom and right lines, then a translucent overlay from the header edge across the full
		/// grid width.
		/// </summary>
		private void MainGridAfterRowPaint( object sender, DataGridViewRowPostPaintEventArgs e ) {
			if ( e.RowIndex >= 0 && dgwMain.Rows[e.RowIndex].HeaderCell != null && AllowSelectRows &&
					dicSelectedRows.ContainsKey( ( Guid ) ( ( dgwMain.Rows[e.RowIndex].DataBoundItem as DataRowView ).Row )[PrimaryGUIDKeyName] ) 
				)
			{
				Graphics g = e.Graphics;
				// Alpha 155 of 255 lets the cell contents show through the overlay.
				SolidBrush brush = new SolidBrush( Color.FromArgb( 155, CustomBackColorSelection ) );
				Rectangle rect = e.RowBounds;
				g.FillRectangle( brush, rect.Left + 3, 
					                    rect.Top + 1, 
										dgwMain.RowHeadersWidth - 5, rect.Height - 3 );
				e.Graphics.DrawLine( Pens.Gray, rect.Left + 2, 
						                                    rect.Top + rect.Height - 3, 
															rect.Left + 2, e.RowBounds.Top );
				e.Graphics.DrawLine( Pens.Gray, e.RowBounds.Left + 2, 
															e.RowBounds.Top, 
															e.RowBounds.Left + dgwMain.RowHeadersWidth - 3, 
															e.RowBounds.Top );
				e.Graphics.DrawLine( Pens.White, e.RowBounds.Left + 2, 
															 e.RowBounds.Top + e.RowBounds.Height - 2, 
															 e.RowBounds.Left + dgwMain.RowHeadersWidth - 2, 
															 e.RowBounds.Top + e.RowBounds.Height - 2 );
				e.Graphics.DrawLine( Pens.White, e.RowBounds.Left + dgwMain.RowHeadersWidth - 2, e.RowBounds.Top, 
															 e.RowBounds.Left + dgwMain.RowHeadersWidth - 2, 
															 e.RowBounds.Top + e.RowBounds.Height - 2 );
				
				//Full Background
				e.Graphics.FillRectangle( brush, 
										  e.RowBounds.Left + dgwMain.RowHeadersWidth, 
										  e.RowBounds.Top, 
										  dgwMain.Width,
										  e.RowBounds.Height);
				brush.Dispose();
			}
		}
		/// <summary>
		/// Adds the row if its key is absent and removes it if present, then raises
		/// SelectionRowsChanged.
		/// </summary>
		private void ToggleSelectedRow( Guid rowId, DataRow dr ) {
			if ( dicSelectedRows.ContainsKey( rowId ) )
				dicSelectedRows.Remove( rowId );
			else
				dicSelectedRows.Add( rowId, dr );
			SelectionRowsChanged.Invoke( this, null );
		}
		
		/// <summary>
		/// Shows a notice when nothing is marked, and clears only after a Yes answer.
		/// </summary>
		private void KillSelectedRows() {
			if ( dicSelectedRows.Count < 1 ) {
				MessageBox.Show( "Debe seleccionar filas primero.", "Ninguna fila seleccionada", MessageBoxButtons.OK );
				return;
			}
			if ( MessageBox.Show( "¿Seguro que desea quitar la selección?", "Confirme", MessageBoxButtons.YesNo ) != DialogResult.Yes )
				return;
			UnSelectAllRows();
		}
		
		/// <summary>
		/// Invalidates the whole grid so that header boxes and overlays on every marked row are
		/// erased.
		/// </summary>
		private void UnSelectAllRows() {
			dicSelectedRows.Clear();
			this.dgwMain.Invalidate();
			this.SelectionRowsChanged.Invoke( this, null );
		}
		/// <summary>
		/// Clears first so each toggle adds a row. Only rows in dgwMain.Rows, that is those passing
		/// the current filter, are marked. Two rows with the same Guid make Dictionary.Add throw.
		/// </summary>
		private void SelectAllRows() {
			UnSelectAllRows();
			foreach ( DataGridViewRow dgr in dgwMain.Rows ) {
				ToggleSelectedRow( ( Guid ) ( dgr.DataBoundItem as DataRowView ).Row[PrimaryGUIDKeyName], ( dgr.DataBoundItem as DataRowView ).Row );
			}
			this.dgwMain.Invalidate();
		}
			
		/// <summary>
		/// Bounds check keeps a stale index from an earlier, larger data set from throwing.
		/// </summary>
		private void DataGridOnCellEnter( object sender, DataGridViewCellEventArgs e ) {
			if ( PreviousRow < dgwMain.RowCount )
				this.dgwMain.InvalidateRow( PreviousRow );
		}
		/// <summary>
		/// Only when editing is off: '-' asks before clearing marks, '+' marks all, and a letter,
		/// digit, '.' or '%' opens search seeded with that character and is handled so the grid
		/// ignores it.
		/// </summary>
		private void DataGridViewKeyPress( object sender, KeyPressEventArgs e ) {
			if ( !AllowUserEditCells ) {
				//For user selection
				if ( e.KeyChar == '-' && AllowSelectRows ) KillSelectedRows();
				if ( e.KeyChar == '+' && AllowSelectRows ) SelectAllRows();

				//Fast Search
				if ( char.IsLetter( e.KeyChar ) || char.IsDigit( e.KeyChar ) || e.KeyChar == '.' || e.KeyChar == '%' )
				{
					OpenSearch( e.KeyChar.ToString() );
					e.Handled = true;
				}
			}
		}
		/// <summary>
		/// Guid.Empty when there is no source, no rows, or no key column, and callers then skip
		/// restoring the position.
		/// </summary>
		private Guid GetSelectedRowId() {
			Guid iRetVal = new Guid();
			if ( _bs != null && _bs.Count > 0 ) {
				DataRowView drV = (DataRowView) _bs.Current;
				if ( drV.Row.Table.Columns.IndexOf( PrimaryGUIDKeyName ) > -1 )
					iRetVal = ( Guid ) drV[PrimaryGUIDKeyName];
			}
			return iRetVal;
		} // End:GetSelectedRowId
		/// <summary>
		/// Reapplies the filter at once, so toggling full-text changes results without retyping.
		/// </summary>
		private void BtnFullTextClick(object sender, EventArgs e)
		{
			SetSearch();			
		}
		/// <summary>
		/// The column and row key are captured before the filter is restored, because restoring it
		/// moves the BindingSource position; the row is then found again by key.
		/// </summary>
		private void CloseSearch() {
			int iRetColl = GetLastColumnPosition();
			if ( iRetColl > -1 ) SelectedColPosition = iRetColl;
			Guid iSelectedRowId = this.GetSelectedRowId();
			searchToolStrip.Visible = false;
			tmDelay.Enabled = false;
			mySearchBox.Text = string.Empty;
			bSearchBoxIsOpened = false;
			if ( _bs != null ) _bs.Filter = OldFilter;
			if ( iSelectedRowId != Guid.Empty ) {
				int iRow = _bs.Find( PrimaryGUIDKeyName, iSelectedRowId );
				if ( iRow > -1 ) _bs.Position = iRow;
			}
			SetColumnIndex( SelectedColPosition );
			dgwMain.Focus();
			ScrollDataChanged.Invoke( this, null );
		}
		/// <summary>
		/// Ctrl with keypad minus or plus does the same as '-' and '+' in KeyPress, but works even
		/// while editing is allowed.
		/// </summary>
		private void DataGridViewKeyDown(object sender, KeyEventArgs e)
		{
			if ( e.Control && e.KeyCode == Keys.Subtract && AllowSelectRows ) KillSelectedRows();
			if ( e.Control && e.KeyCode == Keys.Add && AllowSelectRows ) SelectAllRows();

			// With cursor moving off, Handled suppresses the grid's own Enter. In the last column
			// but not the last row, the cursor goes to the first visible column and Handled is not
			// set.
			if ( e.KeyCode == Keys.Return ) {
				if ( !UseMoveCursorRightAfterEnterKeyPress ) {
					e.Handled = true;
				}
				else if ( dgwMain.RowCount > 0) {
					bool IsLastVisibleRow, IsLastVisibleCol;
					IsLastVisibleRC( out IsLastVisibleRow, out IsLastVisibleCol );
					if ( IsLastVisibleCol == false ){
						e.Handled = true;
						MoveCursorToNextVisibleCol();
					}
					else {
						if ( IsLastVisibleRow == false )
							MoveCursorToFirstVisibleCol();
						else 
							AfterEnterKeyPressInEndOfGrid.Invoke( this, null );
					}
				}
			}
			// Escape or Ctrl+Q closes the search bar only if it is showing.
			if ( (e.Control && e.KeyCode == Keys.Q) || e.KeyCode == Keys.Escape ) {
				if ( searchToolStrip.Visible )
					CloseSearch();
			}
			//Toggle row selection from the keyboard
			if ( dgwMain.RowCount > 0 ) {
				// Shift with Up or Down toggles the row that is current when the key arrives, so
				// holding Shift marks or unmarks rows as the cursor passes.
				if ( AllowSelectRows && e.Shift &&
				   (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up) ) 
				{
					DataRowView drvSelected = ( DataRowView ) _bs.Current;
					ToggleSelectedRow( ( Guid ) drvSelected[PrimaryGUIDKeyName], drvSelected.Row );
					this.dgwMain.InvalidateRow( this.dgwMain.CurrentRow.Index );
				}
				// Insert toggles the current row and then advances the BindingSource, so repeated
				// presses mark rows in sequence.
				if ( AllowSelectRows && AllowInsertKeyForSelectRows && e.KeyCode == Keys.Insert ) {
					DataRowView drvSelected = (DataRowView) _bs.Current;
					ToggleSelectedRow( ( Guid ) drvSelected[PrimaryGUIDKeyName], drvSelected.Row );
					this.dgwMain.InvalidateRow( this.dgwMain.CurrentRow.Index );
					_bs.MoveNext();
				}
				if ( AllowSelectRows && AllowSpaceBarKeyForSelectRows && e.KeyCode == Keys.Space )
				{
					DataRowView drvSelected = (DataRowView) _bs.Current;
					ToggleSelectedRow( ( Guid ) drvSelected[PrimaryGUIDKeyName], drvSelected.Row );
					this.dgwMain.InvalidateRow( this.dgwMain.CurrentRow.Index );
				}
			}
		}
		/// <summary>
		/// Enter, Up or Down returns focus to the grid and leaves the filter in place; Right is
		/// left to the text box.
		/// </summary>
		private void BsearchboxKeyDown(object sender, KeyEventArgs e)
		{
			switch ( e.KeyCode ) {
				//Return to DataGrid
				case Keys.Return:
				case Keys.Up:
				case Keys.Down:
					dgwMain.Focus();
					break;
				//Arrows Form
				case Keys.Right:
					break;
			}
			//Close Search
			if ( e.Control && e.KeyCode == Keys.Q  ) CloseSearch();
		}
		/// <summary>
		/// Turning the timer off and on restarts its 400 ms interval, so the search runs only after
		/// a pause in typing.
		/// </summary>
		private void SearchBoxTextChanged(object sender, EventArgs e)
		{
			tmDelay.Enabled = false;
			tmDelay.Enabled = true;
		}
		/// <summary>
		/// Any DataSource assigned without the matching signal is cleared at once. An accepted
		/// source must be a BindingSource or the cast throws. The old source's PositionChanged is
		/// detached so it no longer raises ScrollDataChanged.
		/// </summary>
		private void DataSourceChanged(object sender, EventArgs e)
		{
			if ( _InterlockingSignal != "BindingSource" ) {
				//Reset Binding Source
				dgwMain.DataSource = null;
				return;
			}
			if ( dgwMain.DataSource != null ) {
				if ( _bs != null ) _bs.PositionChanged -= new EventHandler( dsList_PositionChanged );
				_bs = ( BindingSource ) dgwMain.DataSource;
				_bs.PositionChanged += new EventHandler( dsList_PositionChanged );

				dicSelectedRows = new Dictionary<Guid, DataRow>();
			}
		}
		void dsList_PositionChanged(object sender, EventArgs e)
		{
			ScrollDataChanged.Invoke( this, null );
		}
		#region Select Columns
		/// <summary>
		/// A right click opens the column menu only on a column header, and only when column
		/// selection is allowed.
		/// </summary>
		private void MainGridMouseUp(object sender, MouseEventArgs e)
		{
			if ( AllowSelectColumns && e.Button == MouseButtons.Right ) {
				DataGridView.HitTestInfo hti = dgwMain.HitTest( e.X, e.Y );
				if ( hti.Type == DataGridViewHitTestType.ColumnHeader )
					mShowColumns.Show( dgwMain, new Point( e.X, e.Y ) );
			}
		}
		private void MShowColumnsClick(object sender, EventArgs e)
		{
			OpenSelectColumnsWindow();
		}		
		/// <summary>
		/// Without a recorded column, the current column seeds the picker; an OK result stores the
		/// column the picker returns.
		/// </summary>
		private void OpenSelectColumnsWindow() {
			//If not any column selected, use the last one
			if ( SelectedColPosition < 0 ) SelectedColPosition = GetLastColumnPosition();
			using ( ColumnPickerForm frmC = new ColumnPickerForm( this, SelectedColPosition, AlwaysVisibleColNames ) ){
				if ( frmC.ShowDialog() == DialogResult.OK )
					SelectedColPosition = frmC.GetColumnIndex();
			}
		}
		private void ShowAllColumnsClick( object sender, EventArgs e ) {
			foreach ( DataGridViewColumn dgc in dgwMain.Columns )
				dgc.Visible = true;
		}
		/// <summary>
		/// A column index of -1 is what DataGridOnCellMouseDown reads as a row-header click.
		/// </summary>
		private void MainGridMouseDown(object sender, MouseEventArgs e)
		{
			// Mono raises no CellMouseDown for a row header, so the click is handed on here; .NET
			// raises it itself.
			DataGridView.HitTestInfo hti = dgwMain.HitTest( e.X, e.Y );
			if ( Type.GetType( "Mono.Runtime" ) != null && hti.Type == DataGridViewHitTestType.RowHeader )
				DataGridOnCellMouseDown( sender, new DataGridViewCellMouseEventArgs( -1, hti.RowIndex, e.X, e.Y, e ) );
		}
		/// <summary>
		/// A left or right click on a row header toggles that row's mark. A right click on any row
		/// also makes it the BindingSource's current row, found by its key.
		/// </summary>
		private void DataGridOnCellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
		{
			if ( e.ColumnIndex == -1 && e.RowIndex != -1 && AllowSelectRows && AllowRowHeaderClickForSelectRows ) {
				DataRow dr = ( dgwMain.Rows[e.RowIndex].DataBoundItem as DataRowView ).Row;
				ToggleSelectedRow( ( Guid ) dr[PrimaryGUIDKeyName], dr );
				dgwMain.InvalidateRow( e.RowIndex );
			}
			if ( e.Button == MouseButtons.Right && e.RowIndex > -1 ) {
				DataRow dr = ( dgwMain.Rows[e.RowIndex].DataBoundItem as DataRowView ).Row;
				int iRow = _bs.Find( PrimaryGUIDKeyName, ( Guid ) dr[PrimaryGUIDKeyName] );
				if ( iRow > -1 )
					_bs.Position = iRow;
			}
		}
		#endregion
		#region Sort Columns
		/// <summary>
		/// Left clicks only. Clicking the sorted column flips the direction shown by its glyph; any
		/// other column is sorted in the last direction used. For example, after Name ascending,
		/// clicking Name gives descending, and then clicking Price gives Price descending.
		/// </summary>
		private void DataGridOnColumnHeaderMouseClick( object sender, DataGridViewCellMouseEventArgs e ) {
			if ( !AllowSortColumns ) return;
			if ( e.Button != MouseButtons.Left ) return;
			ListSortDirection wSortStyle = this.SortStyle;
			if ( !string.IsNullOrEmpty( this.SortedColumnName ) &&
				     dgwMain.Columns[e.ColumnIndex].Name == SortedColumnName
			   ) {
				if ( dgwMain.Columns[e.ColumnIndex].HeaderCell.SortGlyphDirection == SortOrder.Ascending ) {
					wSortStyle = ListSortDirection.Descending;
				} else {
					wSortStyle = ListSortDirection.Ascending;
				}
			}
			SortMe( e.ColumnIndex, wSortStyle );
		}
		/// <summary>
		/// The row key and current column are captured first so they can be restored after the sort
		/// reorders the rows. If setting the sort throws, glyph, name and direction stay unchanged,
		/// but the row is still restored and Sorted is still raised.
		/// </summary>
		private void SortMe( int ColumnIndex, ListSortDirection SortStyle ) {
			Guid iSelectedRowId = this.GetSelectedRowId();
			int iRetColl = GetLastColumnPosition();
			if ( iRetColl > -1 ) SelectedColPosition = iRetColl;
			try {
				_bs.Sort = dgwMain.Columns[ColumnIndex].Name + ( ( SortStyle == ListSortDirection.Ascending ) ? " ASC" : " DESC" );
				if ( SortStyle == ListSortDirection.Ascending ) {
					dgwMain.Columns[ColumnIndex].HeaderCell.SortGlyphDirection = SortOrder.Ascending;
				} else {
					dgwMain.Columns[ColumnIndex].HeaderCell.SortGlyphDirection = SortOrder.Descending;
				}
				SortedColumnName_Set( dgwMain.Columns[ColumnIndex].Name );
				SortStyle_Set( SortStyle );
			} catch {}
			if ( iSelectedRowId != Guid.Empty ) {
				int iRow = _bs.Find( PrimaryGUIDKeyName, iSelectedRowId );
				if ( iRow > -1 ) _bs.Position = iRow;
			}
			SetColumnIndex( SelectedColPosition );
			Sorted.Invoke( this, null );
		}
		#endregion
		private void DefaultSelectionRowsChanged(object sender, EventArgs e)
		{
		}
		private void DefaultScrollDataChanged(object sender, EventArgs e)
		{
		}
		private void DefaultSorted(object sender, EventArgs e)
		{
		}
		private void DefaultAfterEnterKeyPressInEndOfGrid(object sender, EventArgs e)
		{
		}
		#endregion 
		private void SearchFormClosingButtonClick(object sender, EventArgs e)
		{
			CloseSearch();
		}

		/// <summary>
		/// Disposing components also disposes the timer and the column context menu created in it.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if ( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Builds the grid, search strip and column menu, and wires every grid, text box, button
		/// and menu handler used above; names, texts and the font family come from
		/// ResourceStrings.w lookups.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
			ComponentResourceManager resources = new ComponentResourceManager( typeof( LCGrid ) );
			this.dgwMain = new MyDataGridView();
			this.searchToolStrip = new ToolStrip();
			this.mySearchCaption = new ToolStripLabel();
			this.mySearchBox = new EscapeTextBox();
			this.btnCloseSearch = new ToolStripButton();
			this.btnFullText = new ToolStripButton();
			this.mShowColumns = new ContextMenuStrip( this.components );
			this.mnuShowAllColumns = new ToolStripMenuItem();
			this.mnuSeparator = new ToolStripSeparator();
			this.mnuSelectColumns = new ToolStripMenuItem();
			( ( ISupportInitialize ) ( this.dgwMain ) ).BeginInit();
			this.searchToolStrip.SuspendLayout();
			this.mShowColumns.SuspendLayout();
			this.SuspendLayout();
			// 
			// dgwMain
			// 
			this.dgwMain.AllowUserToAddRows = false;
			this.dgwMain.AllowUserToDeleteRows = false;
			this.dgwMain.AllowUserToOrderColumns = true;
			this.dgwMain.AllowUserToResizeRows = false;
			dataGridViewCellStyle1.BackColor = Color.FromArgb( 224, 224, 224 );
			this.dgwMain.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
			this.dgwMain.BorderStyle = BorderStyle.Fixed3D;
			this.dgwMain.ClasicDataGridViewMouseWheel = false;
			this.dgwMain.ColumnHeadersHeight = 21;
			this.dgwMain.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle2.BackColor = SystemColors.Window;
			dataGridViewCellStyle2.Font = new Font( ResourceStrings.w( 1544683660 ), 9F );
			dataGridViewCellStyle2.ForeColor = SystemColors.ControlText;
			dataGridViewCellStyle2.SelectionBackColor = Color.LightSteelBlue;
			dataGridViewCellStyle2.SelectionForeColor = SystemColors.ControlText;
			dataGridViewCellStyle2.WrapMode = DataGridViewTriState.False;
			this.dgwMain.DefaultCellStyle = dataGridViewCellStyle2;
			this.dgwMain.Dock = DockStyle.Fill;
			this.dgwMain.EditMode = DataGridViewEditMode.EditProgrammatically;
			this.dgwMain.EnableHeadersVisualStyles = false;
			this.dgwMain.GridColor = SystemColors.Control;
			this.dgwMain.Location = new Point( 0, 25 );
			this.dgwMain.MultiSelect = false;
			this.dgwMain.Name = ResourceStrings.w( 1544683709 );
			this.dgwMain.ReadOnly = true;
			dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle3.BackColor = SystemColors.Control;
			dataGridViewCellStyle3.Font = new Font( ResourceStrings.w( 1544683660 ), 9F );
			dataGridViewCellStyle3.ForeColor = SystemColors.WindowText;
			dataGridViewCellStyle3.SelectionBackColor = Color.Silver;
			dataGridViewCellStyle3.SelectionForeColor = SystemColors.WindowText;
			dataGridViewCellStyle3.WrapMode = DataGridViewTriState.True;
			this.dgwMain.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
			this.dgwMain.RowHeadersWidth = 21;
			this.dgwMain.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			this.dgwMain.RowTemplate.Height = 18;
			this.dgwMain.RowTemplate.Resizable = DataGridViewTriState.False;
			this.dgwMain.ShowCellToolTips = false;
			this.dgwMain.Size = new Size( 666, 290 );
			this.dgwMain.TabIndex = 13;
			this.dgwMain.DataSourceChanged += new EventHandler( this.DataSourceChanged );
			this.dgwMain.CellEnter += new DataGridViewCellEventHandler( this.DataGridOnCellEnter );
			this.dgwMain.CellMouseDown += new DataGridViewCellMouseEventHandler( this.DataGridOnCellMouseDown );
			this.dgwMain.CellPainting += new DataGridViewCellPaintingEventHandler( this.DataGridViewPaint );
			this.dgwMain.ColumnHeaderMouseClick += new DataGridViewCellMouseEventHandler( this.DataGridOnColumnHeaderMouseClick );
			this.dgwMain.RowPostPaint += new DataGridViewRowPostPaintEventHandler( this.MainGridAfterRowPaint );
			this.dgwMain.KeyDown += new KeyEventHandler( this.DataGridViewKeyDown );
			this.dgwMain.KeyPress += new KeyPressEventHandler( this.DataGridViewKeyPress );
			this.dgwMain.MouseDown += new MouseEventHandler( this.MainGridMouseDown );
			this.dgwMain.MouseUp += new MouseEventHandler( this.MainGridMouseUp );
			// 
			// searchToolStrip
			// 
			this.searchToolStrip.BackColor = Color.FromArgb( 224, 224, 224 );
			this.searchToolStrip.GripStyle = ToolStripGripStyle.Hidden;
			this.searchToolStrip.Items.AddRange( new ToolStripItem[] {
				this.mySearchCaption,
				this.mySearchBox,
				this.btnCloseSearch,
				this.btnFullText } );
			this.searchToolStrip.Location = new Point( 0, 0 );
			this.searchToolStrip.Name = ResourceStrings.w( 1544683683 );
			this.searchToolStrip.Size = new Size( 666, 25 );
			this.searchToolStrip.TabIndex = 14;
			this.searchToolStrip.Text = ResourceStrings.w( 1544683728 );
			// 
			// mySearchCaption
			// 
			this.mySearchCaption.Name = ResourceStrings.w( 1544683715 );
			this.mySearchCaption.Size = new Size( 25, 22 );
			this.mySearchCaption.Text = ResourceStrings.w( 1544683750 );
			// 
			// mySearchBox
			// 
			this.mySearchBox.Name = ResourceStrings.w( 1544683752 );
			this.mySearchBox.Size = new Size( 116, 25 );
			this.mySearchBox.KeyDown += new KeyEventHandler( this.BsearchboxKeyDown );
			this.mySearchBox.TextChanged += new EventHandler( this.SearchBoxTextChanged );
			// 
			// btnCloseSearch
			// 
			this.btnCloseSearch.Image = ( Image ) resources.GetObject( ResourceStrings.w( 1544683526 ) );
			this.btnCloseSearch.ImageTransparentColor = Color.Magenta;
			this.btnCloseSearch.Name = ResourceStrings.w( 1544683579 );
			this.btnCloseSearch.Size = new Size( 110, 22 );
			this.btnCloseSearch.Text = ResourceStrings.w( 1544683606 );
			this.btnCloseSearch.ToolTipText = ResourceStrings.w( 1544683645 );
			this.btnCloseSearch.Click += new EventHandler( this.SearchFormClosingButtonClick );
			// 
			// btnFullText
			// 
			this.btnFullText.CheckOnClick = true;
			this.btnFullText.Image = ( Image ) resources.GetObject( ResourceStrings.w( 1544683914 ) );
			this.btnFullText.ImageTransparentColor = Color.Magenta;
			this.btnFullText.Name = ResourceStrings.w( 1544683938 );
			this.btnFullText.Size = new Size( 92, 22 );
			this.btnFullText.Text = ResourceStrings.w( 1544683996 );
			this.btnFullText.Click += new EventHandler( this.BtnFullTextClick );
			// 
			// mShowColumns
			// 
			this.mShowColumns.Items.AddRange( new ToolStripItem[] {
				this.mnuShowAllColumns,
				this.mnuSeparator,
				this.mnuSelectColumns } );
			this.mShowColumns.Name = ResourceStrings.w( 1544683977 );
			this.mShowColumns.Size = new Size( 208, 54 );
			// 
			// mnuShowAllColumns
			// 
			this.mnuShowAllColumns.Name = ResourceStrings.w( 1544684031 );
			this.mnuShowAllColumns.Size = new Size( 207, 22 );
			this.mnuShowAllColumns.Text = ResourceStrings.w( 1544683798 );
			this.mnuShowAllColumns.Click += new EventHandler( this.ShowAllColumnsClick );
			// 
			// mnuSeparator
			// 
			this.mnuSeparator.Name = ResourceStrings.w( 1544683823 );
			this.mnuSeparator.Size = new Size( 204, 6 );
			// 
			// mnuSelectColumns
			// 
			this.mnuSelectColumns.Name = ResourceStrings.w( 1544683846 );
			this.mnuSelectColumns.Size = new Size( 207, 22 );
			this.mnuSelectColumns.Text = ResourceStrings.w( 1544683902 );
			this.mnuSelectColumns.Click += new EventHandler( this.MShowColumnsClick );
			// 
			// LCGrid
			// 
			this.AutoScaleDimensions = new SizeF( 7F, 15F );
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add( this.dgwMain );
			this.Controls.Add( this.searchToolStrip );
			this.Font = new Font( ResourceStrings.w( 1544683660 ), 9F );
			this.Name = ResourceStrings.w( 1544685209 );
			this.Size = new Size( 666, 315 );
			( ( ISupportInitialize ) ( this.dgwMain ) ).EndInit();
			this.searchToolStrip.ResumeLayout( false );
			this.searchToolStrip.PerformLayout();
			this.mShowColumns.ResumeLayout( false );
			this.ResumeLayout( false );
			this.PerformLayout();
		}
		#endregion
	}
}
