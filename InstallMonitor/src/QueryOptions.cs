/// <summary>
/// sort order of a query
/// </summary>
public sealed class QueryOptions
{
    public readonly NamedItemList Sorts = new NamedItemList();

    public void AddSort(string name, SettingValue direction)
    {
        Sorts.AddNamed(name, direction);
    }
}
