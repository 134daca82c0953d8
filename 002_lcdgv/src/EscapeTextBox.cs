using System.ComponentModel;
using System.Windows.Forms;
using System;

namespace lcdgv
{
	[DesignTimeVisible(true)]
	[ToolboxItem(true)]
	internal sealed partial class EscapeTextBox : ToolStripTextBox
    {
        private EventHandler escapePressed;

        /// <summary>
        /// Escape is consumed here and raised as an event, so it never reaches the form's cancel
        /// button or the default handling.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            bool flag = keyData == Keys.Escape;
            bool result;
            if (flag)
            {
                this.OnEscapePressed();
                result = true;
            }
            else
            {
                result = base.ProcessDialogKey(keyData);
            }
            return result;
        }
	}
}
