/// <summary>
/// comparison of a field clause
/// </summary>
public enum Operator
{
    Eq,
    Ne,
    Lt,
    Bt,
    Le,
    Be,
    MatchRight,
    NeMatchRight,
    MatchLeft,
    NeMatchLeft,
    Match,
    NeMatch,
    InList,
    NotInList,
    Between,
    NotBetween
}
