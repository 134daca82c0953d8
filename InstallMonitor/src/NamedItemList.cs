/*
 * Builds a NamedSetting from a name and payload and appends it to the list.
 */
using System.Collections.Generic;

public sealed class NamedItemList : List<NamedSetting>
{
    public void AddNamed(string name, SettingValue payload)
    {
        Add(new NamedSetting(name, payload));
    }
}
