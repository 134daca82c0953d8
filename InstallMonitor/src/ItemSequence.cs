using System.Collections.Generic;

public sealed class ItemSequence : List<SequenceItem>
{
    public SequenceItem FindByName(string name)
    {
        SequenceItem found = default;

        // A null name throws.
        name = name.ToLower();

        foreach (SequenceItem item in this)
        {
            found = item;
            if (found.Name.ToLower() == name)
            {
                return found;
            }
        }
        return default;
    }

    /// <summary>
    /// Returns the first item with IsMarked false, or default when every item is marked or the list
    /// is empty.
    /// </summary>
    public SequenceItem FindFirstUnmarked()
    {
        SequenceItem candidate = default, found = default;

        foreach (SequenceItem item in this)
        {
            if (!item.IsMarked)
            {
                candidate = item;
                break;
            }
        }
        SequenceItem result = candidate;

        found = result;

        return found;
    }
}
