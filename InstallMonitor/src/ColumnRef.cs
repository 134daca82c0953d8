/*
 * Wraps one field value for a Record or a ResultSet row, with factories for ints and strings and
 * conversions back that use the invariant culture.
 */
using System;
using System.Globalization;

/// <summary>
/// value of a record field
/// </summary>
public sealed class ColumnRef : LiteralValue
{
    public ColumnRef(object value) : base(value)
    {
    }

    public static ColumnRef FromInt(int value)
    {
        return new ColumnRef(value);
    }

    public static ColumnRef FromString(string value)
    {
        return new ColumnRef(value);
    }

    public int AsInt()
    {
        return Convert.ToInt32(Value, CultureInfo.InvariantCulture);
    }

    public string AsString()
    {
        return Convert.ToString(Value, CultureInfo.InvariantCulture);
    }
}
