/*
 * Searches a list of sequence items by case-insensitive name or for the first unmarked item,
 * returning the earliest match or default.
 */
using System.Collections.Generic;

public sealed class ItemSequence : List<SequenceItem>
{
    public SequenceItem FindByName(string name)
    {
        // A null name throws.
        name = name.ToLower();

        foreach (SequenceItem item in this)
        {
            // Each item Name is lowercased too, so a null Name throws.
            if (item.Name.ToLower() == name)
            {
                return item;
            }
        }
        return default;
    }

    public SequenceItem FindFirstUnmarked()
    {
        foreach (SequenceItem item in this)
        {
            if (!item.IsMarked)
            {
                return item;
            }
        }
        return default;
    }
}
