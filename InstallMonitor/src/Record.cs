using System.Collections.Generic;

/// <summary>
/// field values of a table row
/// </summary>
public sealed class Record : Dictionary<string, ColumnRef>
{
    public void Set(string name, ColumnRef value)
    {
        this[name] = value;
    }
}
