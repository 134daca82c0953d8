using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// tab control whose pages are switched by the wizard
/// </summary>
internal sealed class WizardTabControl : TabControl
{
    public void ShowPage(TabPage page)
    {
        SelectedTab = page;
    }

    public void SetPageIndex(int index)
    {
        SelectedIndex = index;
    }

    /// <summary>
    /// false hides the tab strip
    /// </summary>
    public void SetShowTabs(bool showTabs)
    {
        if (showTabs)
        {
            Appearance = TabAppearance.Normal;
            SizeMode = TabSizeMode.Normal;
        }
        else
        {
            Appearance = TabAppearance.FlatButtons;
            SizeMode = TabSizeMode.Fixed;
            ItemSize = new Size(0, 1);
        }
    }
}
