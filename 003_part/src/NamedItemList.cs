using System.Collections.Generic;

public sealed class NamedItemList : List<NamedValue>
{
    /// <summary>
    /// Duplicate names are not checked; each call appends a new entry.
    /// </summary>
    public void AddNamed(string name, Payload payload)
    {
        Add(new NamedValue(name, payload));
    }
}
