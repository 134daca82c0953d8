/// <summary>
/// description of a table column
/// </summary>
public sealed class ColumnDefinition
{
    /// <summary>
    /// Readonly, so each value stays as set by the constructor for the object's lifetime.
    /// </summary>
    public readonly string TableName;
    public readonly string ColumnName;
    public readonly string DataType;
    public readonly ValueKind Kind;
    public readonly string Caption;
    public readonly bool IsRequired;
    public readonly string Description;

    /// <summary>
    /// Stores every argument as given, with no null or empty checks.
    /// </summary>
    public ColumnDefinition(string tableName, string columnName, string dataType, ValueKind kind, string caption, bool isRequired, string description)
    {
        TableName = tableName;
        ColumnName = columnName;
        DataType = dataType;
        Kind = kind;
        Caption = caption;
        IsRequired = isRequired;
        Description = description;
    }
}
