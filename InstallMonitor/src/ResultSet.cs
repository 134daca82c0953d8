using System.Data;

/// <summary>
/// rows of a query, positioned on the first row
/// </summary>
public sealed class ResultSet
{
    private DataTable m_Rows;
    private int m_Position;

    public ResultSet(DataTable rows)
    {
        m_Rows = rows;
    }

    public ColumnRef Field(string name)
    {
        return new ColumnRef(m_Rows.Rows[m_Position][name]);
    }

    /// <summary>
    /// move to the next row; false at the last row
    /// </summary>
    public bool MoveNext()
    {
        if (m_Position + 1 >= m_Rows.Rows.Count)
        {
            return false;
        }
        m_Position++;
        return true;
    }
}
