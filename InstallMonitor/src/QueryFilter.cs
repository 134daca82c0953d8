/*
 * Collects a flat list of filter clauses and renders them as SQL condition text. Callers append
 * brackets, And/Or joiners and conditions in the order they should appear. ToSql walks the list
 * once in that order and writes each clause's text. Nothing checks that brackets balance or that
 * joiners sit between conditions, so the caller is responsible for a valid order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// collection of search filters parameters
/// </summary>
public sealed class QueryFilter : List<Clause>
{
    /// <summary>
    /// Open and close brackets are separate entries that nothing pairs, so unbalanced calls produce
    /// unbalanced SQL text.
    /// </summary>
    public void AddOpenParen()
    {
        Add(new Clause(ClauseKind.BracketOpen));
    }

    public void AddCloseParen()
    {
        Add(new Clause(ClauseKind.BracketClose));
    }

    /// <summary>
    /// Joiners render padded with spaces, so adjacent conditions need no extra separators.
    /// </summary>
    public void AddAnd()
    {
        Add(new Clause(ClauseKind.And));
    }

    public void AddOr()
    {
        Add(new Clause(ClauseKind.Or));
    }

    /// <summary>
    /// Register field compared with another field
    /// </summary>
    /// <param name="field"></param>
    /// <param name="fieldLogicOperator"></param>
    /// <param name="column"></param>
    public void AddCondition(string field, Operator fieldLogicOperator, ColumnRef column)
    {
        Add(new Clause(field, fieldLogicOperator, column));
    }

    /// <summary>
    /// Register field compared with constant
    /// </summary>
    /// <param name="field"></param>
    /// <param name="fieldLogicOperator"></param>
    /// <param name="value"></param>
    public void AddCondition(string field, Operator fieldLogicOperator, LiteralValue value)
    {
        Add(new Clause(field, fieldLogicOperator, value));
    }

    /// <summary>
    /// Build filter clause
    /// </summary>
    /// <returns></returns>
    public string ToSql()
    {
        // One builder accumulates all clause text in list order.
        StringBuilder searchString = new StringBuilder();

        foreach (var searchItem in this)
        {
            // A LogicOp value outside these cases adds nothing to the output.
            switch (searchItem.LogicOp)
            {
                case ClauseKind.BracketOpen:
                    searchString.Append('(');
                    break;
                case ClauseKind.BracketClose:
                    searchString.Append(')');
                    break;
                case ClauseKind.And:
                    searchString.Append(" and "); //and
                    break;
                case ClauseKind.Or:
                    searchString.Append(" or "); //or
                    break;
                case ClauseKind.Field:
                    //fieldname
                    searchString.Append(" " + searchItem.Field + " ");
                    // The field name is written as-is between spaces, so " Age " starts every
                    // condition on that field. Eq, Ne and Lt put a space after the operator; the
                    // other comparisons don't. For example, Bt with a GetString of 18 gives " Age
                    // >18".
                    switch (searchItem.QueryLogic)
                    {
                        case Operator.Eq:
                            // Only Values[0] is read, so an empty Values list throws here.
                            searchString.Append("= " + searchItem.Values[0].GetString());
                            break;
                        case Operator.Ne:
                            searchString.Append("<> " + searchItem.Values[0].GetString());
                            break;
                        case Operator.Lt:
                            searchString.Append("< " + searchItem.Values[0].GetString());
                            break;
                        case Operator.Bt:
                            searchString.Append(">" + searchItem.Values[0].GetString());
                            break;
                        case Operator.Le:
                            searchString.Append("<=" + searchItem.Values[0].GetString());
                            break;
                        case Operator.Be:
                            searchString.Append(">=" + searchItem.Values[0].GetString());
                            break;
                        case Operator.MatchRight:
                        case Operator.NeMatchRight:
                        case Operator.MatchLeft:
                        case Operator.NeMatchLeft:
                        case Operator.Match:
                        case Operator.NeMatch:
                            // Negated forms add "not " before like. For example, NeMatch with a
                            // GetQueryString of abc gives " Name not like '%abc%'".
                            if (searchItem.QueryLogic == Operator.NeMatchRight
                                || searchItem.QueryLogic == Operator.NeMatchLeft
                                || searchItem.QueryLogic == Operator.NeMatch)
                            {
                                searchString.Append("not ");
                            }
                            searchString.Append("like '");
                            // The left variants and the both-sides variants get a leading
                            // wildcard.
                            if (searchItem.QueryLogic == Operator.MatchLeft
                                || searchItem.QueryLogic == Operator.NeMatchLeft
                                || searchItem.QueryLogic == Operator.Match
                                || searchItem.QueryLogic == Operator.NeMatch)
                            {
                                // *matchstring
                                searchString.Append('%');
                            }
                            // Uses GetQueryString rather than GetString because this text goes
                            // inside the quotes written around it.
                            searchString.Append(searchItem.Values[0].GetQueryString());
                            // The right variants and the both-sides variants get a trailing
                            // wildcard.
                            if (searchItem.QueryLogic == Operator.MatchRight
                                || searchItem.QueryLogic == Operator.NeMatchRight
                                || searchItem.QueryLogic == Operator.Match
                                || searchItem.QueryLogic == Operator.NeMatch)
                            {
                                // matchstring*
                                searchString.Append('%');
                            }
                            searchString.Append('\'');
                            break;
                        case Operator.InList:
                        case Operator.NotInList:
                            // For example, NotInList with the values 1, 2 and 3 gives " Id not  in
                            // (1,2,3)". An empty Values list gives "in ()".
                            if (searchItem.QueryLogic == Operator.NotInList)
                            {
                                searchString.Append("not ");
                            }
                            //ID IN (1,2,3)
                            searchString.Append(" in (");
                            var valuesCount = 0;
                            while (valuesCount < searchItem.Values.Count)
                            {
                                // A comma goes before every value except the first.
                                if (valuesCount != 0)
                                {
                                    searchString.Append(',');
                                }
                                searchString.Append(searchItem.Values[valuesCount].GetString());
                                valuesCount++;
                            }
                            searchString.Append(')');
                            break;
                        case Operator.Between:
                        case Operator.NotBetween:
                            if (searchItem.QueryLogic == Operator.NotBetween)
                            {
                                searchString.Append("not ");
                            }
                            //ID BETWEEN 1 and 2
                            searchString.Append(" between " + searchItem.Values[0].GetString() + " and " + searchItem.Values[1].GetString());
                            break;
                    }
                    // An operator not listed above leaves only the padded field name in the
                    // output.
                    break;
            }
        }
        // No WHERE keyword is added, and an empty list returns an empty string.
        return searchString.ToString();
    }
}
