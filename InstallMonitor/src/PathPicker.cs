/*
 * A user control that pairs a path text box with a browse button docked to its right. Callers set
 * and read the path and set up the button through the setters. The control opens no dialog itself,
 * so browsing works only through handlers added with AddBrowseHandler.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// path box with a browse button
/// </summary>
internal sealed class PathPicker : UserControl
{
    private TextBox txtPath;
    private Button btnBrowse;

    public PathPicker()
    {
        txtPath = new TextBox();
        btnBrowse = new Button();
        btnBrowse.Dock = DockStyle.Right;
        btnBrowse.Size = new Size(27, 23);
        btnBrowse.UseVisualStyleBackColor = true;
        txtPath.Dock = DockStyle.Fill;
        // WinForms docks controls in reverse order of addition, so the button added last takes the
        // right edge first and the fill-docked box takes what is left.
        Controls.Add(txtPath);
        Controls.Add(btnBrowse);
    }

    public void SetPath(String path)
    {
        txtPath.Text = path;
    }

    public String GetPath()
    {
        return txtPath.Text;
    }

    public void SetReadOnly(bool readOnly)
    {
        txtPath.ReadOnly = readOnly;
    }

    public void SetMaxLength(int maxLength)
    {
        txtPath.MaxLength = maxLength;
    }

    public void SetButtonVisible(bool visible)
    {
        btnBrowse.Visible = visible;
    }

    public void SetButtonImage(Image image)
    {
        btnBrowse.Image = image;
    }

    public void SetButtonText(String text)
    {
        btnBrowse.Text = text;
    }

    public void AddBrowseHandler(EventHandler handler)
    {
        btnBrowse.Click += handler;
    }
}
