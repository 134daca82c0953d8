/*
 * Customises DataGridView input handling: Enter is processed as Ctrl+Enter, and Shift+Space goes
 * through dialog character handling. Unless classicMouseWheel is set, the wheel sends keystrokes
 * chosen by scroll direction instead of scrolling.
 */
using System;
using System.Security.Permissions;
using System.Windows.Forms;

namespace lcdgv
{
	public class MyDataGridView : DataGridView
	{
		public bool ClasicDataGridViewMouseWheel
		{
			get
			{
				return this.classicMouseWheel;
			}
			set
			{
				this.classicMouseWheel = value;
			}
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (keyData == Keys.Return)
			{
				return base.ProcessDialogKey(Keys.Return | Keys.Control);
			}
			return base.ProcessDialogKey(keyData);
		}

		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
		protected override bool ProcessDataGridViewKey(KeyEventArgs e)
		{
			// Mono processes a key that a KeyDown handler has already handled; .NET does not.
			if (e.Handled)
			{
				return true;
			}
			if (e.Shift && e.KeyCode == Keys.Space)
			{
				return this.ProcessDialogChar(' ');
			}
			return base.ProcessDataGridViewKey(e);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			if (this.classicMouseWheel)
			{
				base.OnMouseWheel(e);
				return;
			}
			// A negative Delta (wheel rolled toward the user) sends one key string; zero or
			// positive sends the other.
			if (e.Delta < 0)
			{
				SendKeys.Send(ResourceStrings.w(1544685196));
				return;
			}
			SendKeys.Send(ResourceStrings.w(1544685235));
		}

		/// <summary>
		/// This defaults to false, so keystroke-based wheel handling applies until the property is
		/// set.
		/// </summary>
		private bool classicMouseWheel;
	}
}
