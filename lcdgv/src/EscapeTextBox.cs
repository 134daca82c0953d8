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
            if (keyData == Keys.Escape)
            {
                this.OnEscapePressed();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Mono hands the box's Escape to KeyDown and not to ProcessDialogKey, so it is raised here
        /// too.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                this.OnEscapePressed();
                return;
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Adds a handler for Escape.
        /// </summary>
        public void AddEscapeHandler(EventHandler handler)
        {
            this.escapePressed += handler;
        }

        private void OnEscapePressed()
        {
            if (this.escapePressed != null)
            {
                this.escapePressed(this, EventArgs.Empty);
            }
        }
	}
}
