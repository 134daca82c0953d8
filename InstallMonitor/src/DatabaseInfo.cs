/// <summary>
/// identity of a database
/// </summary>
public sealed class DatabaseInfo
{
    public readonly string Id;

    public DatabaseInfo(string id)
    {
        Id = id;
    }
}
