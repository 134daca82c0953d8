/// <summary>
/// sort direction of a query setting
/// </summary>
public enum SettingValue
{
    Ascending,
    Descending
}
