/// <summary>
/// key with its lower case form and value
/// </summary>
public sealed class LookupKey
{
    public readonly string Key;
    public readonly string LowerKey;
    public readonly string Value;

    public LookupKey(string key, string value)
    {
        Key = key;
        // A null key throws here; the lower form follows the current culture.
        LowerKey = key.ToLower();
        Value = value;
    }
}
