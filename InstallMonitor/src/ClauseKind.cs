/// <summary>
/// kind of a filter clause
/// </summary>
public enum ClauseKind
{
    BracketOpen,
    BracketClose,
    And,
    Or,
    Field
}
