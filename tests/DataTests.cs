/*
 * Runs the data layer against a real SQLite file. Each test gets a fresh database through
 * DatabaseLoader and then checks filtered, sorted and paged selects, inserts, updates, deletes and
 * transactions, the SQL that QueryFilter writes, and the errors thrown for bad input.
 */
using System;
using System.IO;
using Xunit;

/// <summary>
/// The data layer on a database that the test makes, with literal table names.
/// </summary>
public class DataTests
{
    private readonly Database db;

    public DataTests()
    {
        // An empty file serves as the shipped database. Connect copies it into the second folder,
        // where SQLite opens it as a new database and sys_Info is created.
        var source = Path.Combine(WizardTests.NewFolder(), "Items.db");
        File.WriteAllText(source, String.Empty);
        var loader = new DatabaseLoader();
        loader.Initialize(source, "password");
        loader.SetDataPath(WizardTests.NewFolder());
        db = loader.Open();
        db.Connect();
        db.Execute("CREATE TABLE Items (Unique_ID INTEGER, Name TEXT)", null);
    }

    private static Record Item(int id, string name)
    {
        var record = new Record();
        record.Set("Unique_ID", ColumnRef.FromInt(id));
        record.Set("Name", ColumnRef.FromString(name));
        return record;
    }

    private ResultSet Select(params string[] conditions)
    {
        // Count -1 becomes LIMIT -1, which SQLite reads as no limit, so every matching row comes
        // back.
        return QueryRunner.Select(db, "Items", QueryRunner.FilterBuilder.Build(conditions), null, null, 0, -1);
    }

    [Fact]
    public void SelectFiltersSortsDescendingPagesAndGivesNullWithoutRows()
    {
        db.Save("Items", Item(1, "O'Neil"));
        db.Save("Items", Item(2, "Smith"));
        db.Save("Items", Item(3, "O'Neil"));
        var options = new QueryOptions();
        options.AddSort("Unique_ID", SettingValue.Descending);

        // The doubled quote in 'O''Neil' becomes one, so ids 1 and 3 match. Sorted descending, 3
        // comes first and then 1, and after that MoveNext returns false.
        var rows = QueryRunner.Select(db, "Items", QueryRunner.FilterBuilder.Build(new[] { "Name = 'O''Neil'", "Unique_ID>=1" }), null, options, 0, -1);
        Assert.Equal(3, rows.Field("Unique_ID").AsInt());
        Assert.True(rows.MoveNext());
        Assert.Equal(1, rows.Field("Unique_ID").AsInt());
        Assert.False(rows.MoveNext());

        // In descending order the rows are 3, 2, 1, so offset 1 with limit 1 leaves id 2, Smith.
        Assert.Equal("Smith", QueryRunner.Select(db, "Items", null, new[] { "Name" }, options, 1, 1).Field("Name").AsString());
        Assert.Null(Select("Unique_ID > 3"));
    }

    [Fact]
    public void SaveInsertsAndUpdatesDeleteRemovesAndOnlyACommittedTransactionStays()
    {
        db.BeginTransaction();
        db.Save("Items", Item(1, "a"));
        db.Save("Items", Item(2, "b"));
        db.CommitTransaction();

        db.Save("Items", Item(1, "z"), QueryRunner.FilterBuilder.Build(new[] { "Unique_ID = 1" }));
        Assert.Equal("z", Select("Unique_ID = 1").Field("Name").AsString());
        Assert.Equal("b", Select("Unique_ID = 2").Field("Name").AsString());

        db.Delete("Items", QueryRunner.FilterBuilder.Build(new[] { "Name <> 'z'" }));
        Assert.Null(Select("Unique_ID = 2"));

        db.BeginTransaction();
        db.Save("Items", Item(3, "c"));
        // Closing while the transaction is still open drops it without a commit, so the insert of
        // id 3 is lost.
        db.Close();
        Assert.Null(Select("Unique_ID = 3"));
    }

    [Fact]
    public void ToSqlWritesEachOperatorGroup()
    {
        var filter = new QueryFilter();
        filter.AddOpenParen();
        filter.AddCondition("a", Operator.Eq, new LiteralValue("O'Neil"));
        filter.AddOr();
        filter.AddCondition("b", Operator.Be, new LiteralValue(5));
        filter.AddCloseParen();
        filter.AddAnd();
        filter.AddCondition("c", Operator.NeMatch, new LiteralValue("x'y"));
        filter.AddAnd();
        filter.AddCondition("d", Operator.MatchRight, ColumnRef.FromString("ab"));
        Assert.Equal("( a = 'O''Neil' or  b >=5) and  c not like '%x''y%' and  d like 'ab%'", filter.ToSql());

        var list = new Clause("e", Operator.NotInList, new LiteralValue(1));
        list.Values.Add(new LiteralValue(2));
        var range = new Clause("f", Operator.Between, new LiteralValue(1));
        range.Values.Add(new LiteralValue(9));
        // The list form writes its values inside brackets, and the range form joins its two values
        // with and. Clauses added without AddAnd get no and between them.
        Assert.Equal(" e not  in (1,2) f  between 1 and 9", new QueryFilter { list, range }.ToSql());

        db.Save("Items", Item(1, "O'Neil"));
        var like = new QueryFilter();
        // MatchLeft finds O'Neil from 'Neil, so it matches values that end with the text. The
        // quote inside the text is escaped.
        like.AddCondition("Name", Operator.MatchLeft, new LiteralValue("'Neil"));
        Assert.Equal(1, QueryRunner.Select(db, "Items", like, null, null, 0, -1).Field("Unique_ID").AsInt());
    }

    [Fact]
    public void AFilterThatCannotBeParsedAndAMissingLoaderFileThrow()
    {
        // The second condition doesn't fit the field-op-value pattern, so Build throws even though
        // it accepted the first.
        Assert.Throws<FormatException>(() => QueryRunner.FilterBuilder.Build(new[] { "Unique_ID = 1", "-1006779801" }));
        // The pattern matches here, but the unquoted value one isn't a number, so Decimal.Parse
        // throws the FormatException.
        Assert.Throws<FormatException>(() => QueryRunner.FilterBuilder.Build(new[] { "Unique_ID = one" }));
        Assert.Throws<FileNotFoundException>(() => new DatabaseLoader().Initialize(Path.Combine(WizardTests.NewFolder(), "FTS.mdf"), "password"));
    }
}
