using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using NSClassDataBase;
using Xunit;

namespace NSClass.Tests
{
    public class DataBaseTests
    {
        [Fact]
        public void CreatesBaseTableAndIndexOnce()
        {
            Directory.CreateDirectory(Bases.Folder);
            System.IO.File.Delete(Path.Combine(Bases.Folder, "Created.db3"));
            Assert.False(SQLite.CheckExistBase("Created"));
            Assert.True(SQLite.Create.CreateDB("Created"));
            Assert.True(SQLite.CheckExistBase("Created"));

            var Log = "";
            string[] Names = { "ID", "Name", "BirthDATE" }, Types = { "INTEGER", "TEXT", "DATE" };
            Assert.False(SQLite.CheckTable("Created", "People", ref Log));
            Assert.True(SQLite.Create.CreateTable("Created", "People", Names, Types, new string[3], "Name,", ref Log));
            Assert.Equal(": Создаем таблицу", Log);
            Assert.True(SQLite.Create.CreateTable("Created", "People", Names, Types, new string[3], "Name,", ref Log));
            Assert.Equal(": Создаем таблицу", Log);

            Assert.True(SQLite.CheckTable("Created", "people", ref Log));
            Assert.True(SQLite.CheckIndexSQLite("Created", "INDEX_People_Name"));
            Assert.False(SQLite.CheckIndexSQLite("Created", "INDEX_People_ID"));
            string[] ColName = new string[0], ColType = new string[0];
            Assert.True(SQLite.GET.GetSchemaTable("Created", "People", ref ColName, ref ColType));
            Assert.Equal(Names, ColName);
            Assert.Equal("int DATE", ColType[2]);
        }

        [Fact]
        public void ExecSQLRunsGoodStatementsAndRefusesBadOnes()
        {
            Bases.Table("Exec", "T", "A TEXT");
            Assert.True(SQLite.ExecSQL("Exec", "CREATE TABLE Extra (B TEXT)"));
            var Log = "";
            Assert.True(SQLite.CheckTable("Exec", "Extra", ref Log));

            var Answered = Dialogs.Answer();
            Assert.False(SQLite.ExecSQL("Exec", "CREATE TABLOID Broken (B TEXT)"));
            Assert.Contains("CREATE TABLOID", Answered.Result[0]);

            Assert.False(SQLite.ExecSQL("NoSuchBase", "CREATE TABLE Extra (B TEXT)"));
        }

        [Fact]
        public void SettingsKeepCaseInsensitiveIdsAndQuotes()
        {
            Directory.CreateDirectory(Bases.Folder);
            foreach (var Old in Directory.GetFiles(Bases.Folder, "Settings.db3*")) System.IO.File.Delete(Old);
            Assert.Equal("", SQLite.Settings.Load("Alpha"));
            Assert.True(SQLite.Settings.Save("Alpha", "it's \"quoted\""));
            Assert.Equal("it's \"quoted\"", SQLite.Settings.Load("ALPHA"));
            Assert.True(SQLite.Settings.Save("alpha", "second"));
            Assert.Equal("second", SQLite.Settings.Load("Alpha"));
        }

        [Fact]
        public void ReadsData()
        {
            Bases.EnsureReferences();
            string[] Column = new string[0];
            Assert.True(SQLite.GET.GetDataFromTable("SELECT FIO FROM Users order by UserID", "Lists", ref Column));
            Assert.Equal(new[] { "Петров П.П.", "Сидоров С.С." }, Column);

            var Last = "";
            Assert.True(SQLite.GET.GetDataFromTable("SELECT FIO FROM Users order by UserID", "Lists", ref Last));
            Assert.Equal("Сидоров С.С.", Last);

            string[] ColName = new string[0], ColType = new string[0], Records = new string[0];
            Assert.True(SQLite.GET.GetDataFromTable("SELECT UserID, FIO FROM Users order by UserID", "Lists",
                ref ColName, ref ColType, ref Records));
            Assert.Equal(new[] { "UserID", "FIO" }, ColName);
            Assert.Equal(new[] { "1|Петров П.П.", "2|Сидоров С.С." }, Records);
            Assert.Equal("Сидоров С.С.", SQLite.GET.GetRecordFromField(ColName, Records[1], "fio"));
            Assert.Equal("Петров П.П.", SQLite.GET.GetRecordFromField(ColName, Records, "FIO"));

            var Rows = new List<List<string>>();
            Assert.True(SQLite.GET.GetDataFromTable("SELECT UserID, FIO FROM Users order by UserID", "Lists",
                ref ColName, ref ColType, ref Rows));
            Assert.Equal(new[] { "2", "Сидоров С.С." }, Rows[1]);

            Assert.True(SQLite.GET.GetDataFromTable("SELECT * FROM Users where UserID = 1", "Lists", "Users",
                ref ColName, ref ColType, ref Records));
            Assert.Equal(new[] { "UserID", "FIO", "PRZDefault", "UserLevelID", "Enabled" }, ColName);
            Assert.Equal(new[] { "1|Петров П.П.|001|3|1" }, Records);

            string[] Tables = new string[0];
            Assert.True(SQLite.GET.GetTablesFromDB("Lists", ref Tables));
            Assert.Contains("Filials", Tables);
            Assert.Contains("Variable", Tables);

            Assert.Equal("Сидоров С.С.", SQLite.GET.GetInfoByID("Lists", "Users", "FIO", "UserID", "2"));
            Assert.Equal("", SQLite.GET.GetInfoByID("Lists", "Users", "FIO", "UserID", ""));
            Assert.Equal("Петров П.П.", SQLite.GET.GetInfoByID("Lists", "Users", "FIO", "UserID", "1", "PRZDefault", "'001'"));
            Assert.Equal("", SQLite.GET.GetInfoByID("Lists", "Users", "FIO", "UserID", "1", "PRZDefault", ""));
        }

        [Fact]
        public void ReadErrorsShowDialogAndReturnFalse()
        {
            Bases.EnsureReferences();
            var Answered = Dialogs.Answer(0, 2);
            string[] ColName = new string[0], ColType = new string[0], Records = new string[0];
            Assert.False(SQLite.GET.GetDataFromTable("SELECT Missing FROM Users", "Lists", ref ColName, ref ColType, ref Records));
            var Last = "";
            Assert.False(SQLite.GET.GetDataFromTable("SELECT Missing FROM Users", "Lists", ref Last));
            Assert.All(Answered.Result, Message => Assert.Contains("ошибка", Message));
        }

        [Fact]
        public void SettingsBaseOfLiteSQL9()
        {
            Assert.True(LiteSQL9.CreateDB());
            var Log = "";
            Assert.True(SQLite.CheckTable("Settings", "Variable", ref Log));
            Assert.True(LiteSQL9.SaveVariable("Path", "C:\\Data"));
            Assert.True(LiteSQL9.SaveVariable("Path", "D:\\Data"));
            Assert.Equal("D:\\Data", LiteSQL9.GetVariable("Path"));
            Assert.Equal("", LiteSQL9.GetVariable("PATH"));
            Assert.True(LiteSQL9.CreateDB());
            Assert.Equal("D:\\Data", LiteSQL9.GetVariable("Path"));

            var Linq = Path.Combine(Application.StartupPath, "System.Data.SQLite.Linq.dll");
            System.IO.File.Move(Linq, Linq + ".away");
            try { Assert.False(LiteSQL9.CreateDB()); }
            finally { System.IO.File.Move(Linq + ".away", Linq); }
        }

        [Fact]
        public void BannedPassports()
        {
            Directory.CreateDirectory(Path.Combine(Bases.Folder, "CSV"));
            System.IO.File.WriteAllLines(Path.Combine(Bases.Folder, "CSV", "BannedDocs4501.csv"),
                new[] { "111111", "123456" }, Encoding.GetEncoding(1251));
            Assert.True(LiteSQL9.CheckBannedDocs("45 01", "123456"));
            Assert.False(LiteSQL9.CheckBannedDocs("4501", "654321"));
            Assert.False(LiteSQL9.CheckBannedDocs("450", "123456"));

            var Answered = Dialogs.Answer();
            Assert.False(LiteSQL9.CheckBannedDocs("9999", "123456"));
            Assert.Contains("BannedDocs9999.csv", Answered.Result[0]);
        }
    }
}
