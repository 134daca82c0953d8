using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// runs queries on a database
/// </summary>
public static class QueryRunner
{
    /// <summary>
    /// select the rows of the filter (null: all) with the columns (null: all), sorted by the
    /// options, from start on (count -1: all); null when no row is found
    /// </summary>
    public static ResultSet Select(Database db, string table, QueryFilter filter, string[] columns, QueryOptions options, int start, int count)
    {
        var sql = new StringBuilder("SELECT ");
        sql.Append(columns == null ? "*" : "[" + String.Join("], [", columns) + "]");
        sql.AppendFormat(" FROM [{0}]", table);
        if (filter != null)
        {
            sql.Append(" WHERE " + filter.ToSql());
        }
        if (options != null && options.Sorts.Count > 0)
        {
            var sorts = new List<string>();
            foreach (var sort in options.Sorts)
            {
                sorts.Add(String.Format("[{0}] {1}", sort.Name, sort.Source == SettingValue.Descending ? "DESC" : "ASC"));
            }
            sql.Append(" ORDER BY " + String.Join(", ", sorts));
        }
        sql.Append(" LIMIT @p0 OFFSET @p1");
        var limits = new Record();
        limits.Set("count", ColumnRef.FromInt(count));
        limits.Set("start", ColumnRef.FromInt(start));
        var rows = db.Read(sql.ToString(), limits);
        return rows.Rows.Count == 0 ? null : new ResultSet(rows);
    }

    /// <summary>
    /// builds search filters from text conditions
    /// </summary>
    public static class FilterBuilder
    {
        private static Regex m_Condition = new Regex(@"^\s*(\w+)\s*(<>|<=|>=|=|<|>)\s*(.*?)\s*$");

        /// <summary>
        /// each "field op value" becomes one condition, joined by and; a value in quotes is text
        /// with '' for ', else a number
        /// </summary>
        public static QueryFilter Build(string[] conditions)
        {
            var filter = new QueryFilter();
            foreach (var condition in conditions)
            {
                var match = m_Condition.Match(condition);
                if (!match.Success)
                {
                    throw new FormatException(String.Format("The filter ({0}) can't be parsed.", condition));
                }
                if (filter.Count > 0)
                {
                    filter.AddAnd();
                }
                filter.AddCondition(match.Groups[1].Value, GetOperator(match.Groups[2].Value), GetValue(match.Groups[3].Value));
            }
            return filter;
        }

        private static Operator GetOperator(string text)
        {
            switch (text)
            {
                case "=":
                    return Operator.Eq;
                case "<>":
                    return Operator.Ne;
                case "<":
                    return Operator.Lt;
                case ">":
                    return Operator.Bt;
                case "<=":
                    return Operator.Le;
                default:
                    return Operator.Be;
            }
        }

        private static LiteralValue GetValue(string text)
        {
            if (text.Length > 1 && text.StartsWith("'") && text.EndsWith("'"))
            {
                return new LiteralValue(text.Substring(1, text.Length - 2).Replace("''", "'"));
            }
            return new LiteralValue(Decimal.Parse(text, NumberStyles.Number, CultureInfo.InvariantCulture));
        }
    }
}
