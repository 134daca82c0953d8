using System;
using System.Globalization;

/// <summary>
/// constant value of a query
/// </summary>
public class LiteralValue
{
    public readonly object Value;

    public LiteralValue(object value)
    {
        Value = value;
    }

    /// <summary>
    /// SQL literal of the value; a string is quoted with ' doubled
    /// </summary>
    public string GetString()
    {
        if (Value is string)
        {
            return "'" + GetQueryString() + "'";
        }
        return GetQueryString();
    }

    /// <summary>
    /// SQL literal of the value without quotes, for like
    /// </summary>
    public string GetQueryString()
    {
        return Convert.ToString(Value, CultureInfo.InvariantCulture).Replace("'", "''");
    }
}
