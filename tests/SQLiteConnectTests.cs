/*
 * Tests the SQLiteConnect grid wrapper against the Lists database. It covers loading a schema and
 * query results, reading and writing cells by row and by column name or number, and copying
 * columns into arrays and combo boxes. It also covers the messages for out-of-range rows and
 * unknown columns.
 */
using System.Linq;
using System.Windows.Forms;
using NSClassDataBase;
using Xunit;

namespace NSClass.Tests
{
    public class SQLiteConnectTests
    {
        /// <summary>
        /// xUnit builds a new instance per test, so EnsureReferences runs before each one.
        /// </summary>
        public SQLiteConnectTests() => Bases.EnsureReferences();

        [Fact]
        public void TableGrid()
        {
            var Grid = new SQLiteConnect();
            Assert.True(Grid.GetSchemaTable("Lists", "Users"));
            Assert.Equal(new[] { "UserID", "FIO", "PRZDefault", "UserLevelID", "Enabled" }, Grid.ColName);

            Assert.True(Grid.GetDataFromTable("SELECT UserID, FIO, PRZDefault FROM Users order by UserID", "Lists"));
            Assert.Equal(new[] { "UserID", "FIO", "PRZDefault" }, Grid.ColName);
            Assert.Equal(2, Grid.Records.Count);
            // Column names match regardless of case: fio finds FIO.
            Assert.Equal("Петров П.П.", Grid.GetRecord(0, "fio"));
            Assert.Equal("002", Grid.GetRecord(1, 2));
            Assert.True(Grid.SetRecord(1, "FIO", " Новиков Н.Н. "));
            // By name the stored value keeps its spaces; by index the test expects it trimmed.
            Assert.Equal(" Новиков Н.Н. ", Grid.GetRecord(1, "FIO"));
            Assert.Equal("Новиков Н.Н.", Grid.GetRecord(1, 1));

            Assert.Equal(new[] { "1", "2" }, Grid.CopyArray(0));
            Assert.Equal(new[] { "001", "002" }, Grid.CopyArray("PRZDefault"));
            // With several columns, each row's values are joined with single spaces.
            Assert.Equal(new[] { "1 001", "2 002" }, Grid.CopyArray("UserID", "PRZDefault"));
            Assert.Equal("1 Петров П.П. 001", Grid.CopyArray("UserID", "FIO", "PRZDefault")[0]);

            var Box = new ComboBox();
            Grid.SetListComboBox(ref Box, 2);
            Assert.Equal(new object[] { "001", "002" }, Box.Items.Cast<object>());
            Grid.SetListComboBox(ref Box, "UserID");
            Assert.Equal(new object[] { "1", "2" }, Box.Items.Cast<object>());

            // This loader puts an all-empty row first, so data rows shift down by one index.
            Assert.True(Grid.GetDataFromTableWithEmptyFirstRow("SELECT UserID, FIO FROM Users order by UserID", "Lists"));
            Assert.Equal(3, Grid.Records.Count);
            Assert.Equal(new[] { "", "" }, Grid.Records[0]);
            Assert.Equal("1", Grid.GetRecord(1, "UserID"));
        }

        [Fact]
        public void RowsOutsideTheGrid()
        {
            var Grid = new SQLiteConnect();
            Assert.True(Grid.GetDataFromTable("SELECT UserID, FIO FROM Users order by UserID", "Lists"));
            // With two records, row 2 is one past the end: GetRecord gives an empty string and
            // SetRecord gives false.
            Assert.Equal("", Grid.GetRecord(2, "FIO"));
            Assert.False(Grid.SetRecord(2, "FIO", "x"));

            // Dialogs.Answer is set up before the three calls below. The test expects its Result
            // to hold three message texts, one per call, in order.
            var Answered = Dialogs.Answer(0, 3);
            Assert.Equal("", Grid.GetRecord(2, 0));
            Assert.Equal("", Grid.GetRecord(-2, "FIO"));
            Assert.False(Grid.SetRecord(0, "Missing", "x"));
            Assert.Contains("больше чем их общее количество", Answered.Result[0]);
            Assert.Contains("отрицательный индекс", Answered.Result[1]);
            Assert.Contains("Доступные поля: UserID, FIO", Answered.Result[2]);
        }
    }
}
