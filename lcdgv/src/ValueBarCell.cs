/*
 * Draws an int cell value as a horizontal bar with a percentage label inside a DataGridView image
 * cell. GetFormattedValue supplies a shared 1x1 empty bitmap instead of a real image. Paint has
 * the base class draw every part except the content foreground, then fills a bar whose width
 * follows the value's magnitude, coloured by its sign, and writes the signed value followed by a
 * percent sign.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System;

namespace lcdgv
{
	public sealed class ValueBarCell : DataGridViewImageCell
	{
		protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, System.ComponentModel.TypeConverter valueTypeConverter, System.ComponentModel.TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
		{
			return ValueBarCell.emptyImage;
		}

		protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
		{
			// A null value is painted as 0%, with no bar.
			int percent = (value != null) ? ((int)value) : 0;
			int shown = percent;
            if (percent<0)
            {
                // Only the bar width uses the magnitude; shown keeps the sign for the label and
                // the bar colour, so -30 gives a 30% wide bar in negativeColor labelled -30%.
                percent = percent * -1;
            }
            // Values above 100 fill the whole cell.
            float fill = Math.Min(percent / 100f, 1f);
			Brush labelBrush = new SolidBrush(cellStyle.ForeColor);
			base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts & ~DataGridViewPaintParts.ContentForeground );
			if (fill > 0f)
			{
				// Width is reduced by 4 for the 2px inset, and never below 0.
				Brush barBrush = new SolidBrush((shown > 0) ? positiveColor : negativeColor);
				// For example, a 100px-wide cell holding 50 gives a 46px bar (100 * 0.5 - 4), and
				// one holding 250 gives a 96px bar.
				graphics.FillRectangle(barBrush, cellBounds.X + 2, cellBounds.Y + 2, Math.Max(Convert.ToInt32(cellBounds.Width * fill - 4f), 0), cellBounds.Height - 4);
				barBrush.Dispose();
				graphics.DrawString(shown.ToString() + "%", cellStyle.Font, labelBrush, cellBounds.X + 6f, cellBounds.Y + 2);
			}
			else
			{
                // Reached only for 0 or null; on the current row the label is drawn in the
                // selection fore colour, matching the selected row's text.
                if (base.DataGridView.CurrentRow != null && base.DataGridView.CurrentRow.Index == rowIndex)
                {
                    Brush selectionBrush = new SolidBrush(cellStyle.SelectionForeColor);
                    graphics.DrawString(shown.ToString() + "%", cellStyle.Font, selectionBrush, cellBounds.X + 6f, cellBounds.Y + 2);
                    selectionBrush.Dispose();
                }
                else
                {
                    graphics.DrawString(shown.ToString() + "%", cellStyle.Font, labelBrush, cellBounds.X + 6f, cellBounds.Y + 2);
                }
            }
            labelBrush.Dispose();
        }

		public ValueBarCell()
		{
			// Declares the cell's value as int, the type Paint casts it to.
			base.ValueType = typeof(int);
		}

		private Color positiveColor = Color.FromArgb(141, 228, 137);

		private Color negativeColor = Color.FromArgb(255, 106, 106);

		private static Image emptyImage = new Bitmap(1, 1, PixelFormat.Format32bppArgb);
	}
}
