using System.Collections.Generic;

/// <summary>
/// one clause of a search filter: a bracket, a logic operator or a field condition
/// </summary>
public sealed class Clause
{
    public readonly ClauseKind LogicOp;
    public readonly string Field;
    public readonly Operator QueryLogic;
    public readonly List<LiteralValue> Values = new List<LiteralValue>();

    public Clause(ClauseKind logicOp)
    {
        LogicOp = logicOp;
    }

    public Clause(string field, Operator queryLogic, LiteralValue value)
    {
        LogicOp = ClauseKind.Field;
        Field = field;
        QueryLogic = queryLogic;
        Values.Add(value);
    }
}
