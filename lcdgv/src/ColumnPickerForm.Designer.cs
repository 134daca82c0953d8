using System;
using System.Drawing;
using System.Windows.Forms;

namespace lcdgv
{
	internal sealed partial class ColumnPickerForm
	{
		private void InitializeComponent()
		{
			this.toolStrip = new ToolStrip();
			this.toolStripButton1 = new ToolStripButton();
			this.toolStripButton2 = new ToolStripButton();
			this.checkedListBox = new CheckedListBox();
			this.toolStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStrip
			// 
			this.toolStrip.GripStyle = ToolStripGripStyle.Hidden;
			this.toolStrip.Items.AddRange( new ToolStripItem[] {
				this.toolStripButton1,
				this.toolStripButton2 } );
			this.toolStrip.Location = new Point( 0, 0 );
			this.toolStrip.Size = new Size( 240, 25 );
			this.toolStrip.TabIndex = 0;
			// 
			// toolStripButton1
			// 
			this.toolStripButton1.DisplayStyle = ToolStripItemDisplayStyle.Text;
			this.toolStripButton1.Text = "OK";
			this.toolStripButton1.Click += new EventHandler( this.ToolStripButton1Click );
			// 
			// toolStripButton2
			// 
			this.toolStripButton2.DisplayStyle = ToolStripItemDisplayStyle.Text;
			this.toolStripButton2.Text = "Cancel";
			this.toolStripButton2.Click += new EventHandler( this.ToolStripButton2Click );
			// 
			// checkedListBox
			// 
			this.checkedListBox.CheckOnClick = true;
			this.checkedListBox.DisplayMember = "Caption";
			this.checkedListBox.Dock = DockStyle.Fill;
			this.checkedListBox.Location = new Point( 0, 25 );
			this.checkedListBox.Size = new Size( 240, 295 );
			this.checkedListBox.TabIndex = 1;
			this.checkedListBox.ItemCheck += new ItemCheckEventHandler( this.CheckedListBoxItemCheck );
			// 
			// ColumnPickerForm
			// 
			this.ClientSize = new Size( 240, 320 );
			this.Controls.Add( this.checkedListBox );
			this.Controls.Add( this.toolStrip );
			this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.toolStrip.ResumeLayout( false );
			this.toolStrip.PerformLayout();
			this.ResumeLayout( false );
			this.PerformLayout();
		}
	}
}
