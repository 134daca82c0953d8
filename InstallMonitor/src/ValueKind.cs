/// <summary>
/// kind of value a column holds
/// </summary>
public enum ValueKind
{
}
