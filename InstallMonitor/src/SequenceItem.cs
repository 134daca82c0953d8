/// <summary>
/// named item with its mark
/// </summary>
public sealed class SequenceItem
{
    public readonly string Name;
    public readonly bool IsMarked;

    public SequenceItem(string name, bool isMarked)
    {
        Name = name;
        IsMarked = isMarked;
    }
}
