/// <summary>
/// named setting with its value source
/// </summary>
public sealed class NamedSetting
{
    public readonly string Name;
    public readonly SettingValue Source;

    /// <summary>
    /// Stores both values as given; neither is checked for null.
    /// </summary>
    public NamedSetting(string name, SettingValue source)
    {
        Name = name;
        Source = source;
    }
}
