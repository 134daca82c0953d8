using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System;

namespace lcdgv
{
	/// <summary>
	/// Draws an int as a horizontal bar filling value% of the cell width, with the signed number
	/// drawn on top; 50 fills half, -50 fills half in red.
	/// </summary>
	public sealed class ValueBarCell : DataGridViewImageCell
	{
		/// <summary>
		/// Every value formats to a blank 1x1 image so the base image cell paints nothing of its
		/// own.
		/// </summary>
		protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, System.ComponentModel.TypeConverter valueTypeConverter, System.ComponentModel.TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
		{
			return ValueBarCell.emptyImage;
		}

		protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
		{
			// A non-int value throws here; null paints as 0%.
			int num = (value != null) ? ((int)value) : 0;
			int shown = num;
            bool flag = num<0;
            if (flag)
            {
                num = num * -1;
            }
            // Values above 100 fill the whole cell.
            float num2 = Math.Min((float)num / 100f, 1f);
			Brush brush2 = new SolidBrush(cellStyle.ForeColor);
			// Content foreground is left out so the base paints only background and borders under
			// the bar.
			base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts & ~DataGridViewPaintParts.ContentForeground );
			bool flag2 = (double)num2 > 0.0;
			if (flag2)
			{
				// Width is reduced by 4 for the 2px inset, and never below 0.
				Brush brush = new SolidBrush((shown > 0) ? positiveColor : negativeColor);
				graphics.FillRectangle(brush, cellBounds.X + 2, cellBounds.Y + 2, Math.Max(Convert.ToInt32((float)cellBounds.Width * num2 - 4f), 0), cellBounds.Height - 4);
				brush.Dispose();
				graphics.DrawString(shown.ToString() + "%", cellStyle.Font, brush2, (float)cellBounds.X + 6f, (float)cellBounds.Y + 2);
			}
			else
			{
				// With no bar behind the label, the current row's label uses the selection colour
				// so it stays readable on the highlight.
				bool flag3 = base.DataGridView.CurrentRow != null && base.DataGridView.CurrentRow.Index == rowIndex;
                if (flag3)
                {
                    Brush brush3 = new SolidBrush(cellStyle.SelectionForeColor);
                    graphics.DrawString(shown.ToString() + "%", cellStyle.Font, brush3, (float)cellBounds.X + 6f, (float)cellBounds.Y + 2);
                    brush3.Dispose();
                }
                else
                {
                    graphics.DrawString(shown.ToString() + "%", cellStyle.Font, brush2, (float)cellBounds.X + 6f, (float)cellBounds.Y + 2);
                }
            }
            brush2.Dispose();
        }

		public ValueBarCell()
		{
			base.ValueType = typeof(int);
		}

		private Color positiveColor = Color.FromArgb(141, 228, 137);

		private Color negativeColor = Color.FromArgb(byte.MaxValue, 106, 106);

		private static Image emptyImage = new Bitmap(1, 1, PixelFormat.Format32bppArgb);
	}
}
