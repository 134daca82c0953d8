/*
 * Checks the lookups on ItemSequence and EntryCollection: names and keys match in any case, marked
 * items are skipped, and an empty or unmatched lookup gives null.
 */
using Xunit;

/// <summary>
/// The lookups of the item lists, with stored names in mixed case.
/// </summary>
public class ListTests
{
    [Fact]
    public void FindByNameFindsAStoredNameInAnyCase()
    {
        var items = new ItemSequence();
        Assert.Null(items.FindByName("alpha"));
        items.Add(new SequenceItem("Alpha", false));
        items.Add(new SequenceItem("BETA", true));

        // "beta" finds the item stored as "BETA".
        Assert.Same(items[1], items.FindByName("beta"));
        Assert.Same(items[0], items.FindByName("ALPHA"));
        Assert.Null(items.FindByName("gamma"));
    }

    [Fact]
    public void FindFirstUnmarkedSkipsTheMarkedItems()
    {
        var items = new ItemSequence();
        Assert.Null(items.FindFirstUnmarked());
        items.Add(new SequenceItem("Alpha", true));
        // A list holding only a marked item still gives null.
        Assert.Null(items.FindFirstUnmarked());
        items.Add(new SequenceItem("Beta", false));
        items.Add(new SequenceItem("Gamma", false));

        Assert.Same(items[1], items.FindFirstUnmarked());
    }

    [Fact]
    public void FindByKeyFindsAStoredKeyInAnyCaseAndTheEarliestWins()
    {
        var entries = new EntryCollection();
        Assert.Null(entries.FindByKey("Key"));
        entries.Add(new LookupKey("MixedKey", "first"));
        // The two keys differ only in case.
        entries.Add(new LookupKey("mixedkey", "second"));

        // The key added first is the one returned.
        Assert.Equal("first", entries.FindByKey("MIXEDkey").Value);
        Assert.Null(entries.FindByKey("other"));
    }
}
