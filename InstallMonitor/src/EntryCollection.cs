using System;
using System.Collections.Generic;

internal sealed class EntryContainer
{
    private sealed class EntryData
    {
        public bool IsEnabled;
        public int Priority;
        public string Title;
        public int Rank;

        public EntryData(bool isEnabled, int priority, string title, int rank)
        {
            IsEnabled = isEnabled;
            Priority = priority;
            Title = title;
            Rank = rank;
        }
    }

    public static class Selectors
    {
        static Func<EntryData, int> keySelector;
    }
}

public sealed class EntryCollection : List<LookupKey>
{
    /// <summary>
    /// Returns the first entry whose lowercased key equals the lowercased key, so with duplicates
    /// the earliest one wins.
    /// </summary>
    public LookupKey FindByKey(string key)
    {
        // A null key throws here.
        key = key.ToLower();

        foreach (LookupKey item in this)
        {
            if (item.LowerKey == key)
            {
                return item;
            }
        }
        // Returns default when no key matches or the list is empty.
        return default;
    }
}
