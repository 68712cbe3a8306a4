using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NSClassDataBase;
using Xunit;

namespace NSClass.Tests
{
    /// <summary>Makes the bases and the few rows the tests read, under the test output's db folder.</summary>
    internal static class Bases
    {
        private static readonly HashSet<string> Made = new HashSet<string>();

        public static string Folder => Path.Combine(Application.StartupPath, "db");

        public static long UnixTime(int Year, int Month, int Day) =>
            new DateTimeOffset(new DateTime(Year, Month, Day, 12, 0, 0, DateTimeKind.Local)).ToUnixTimeSeconds();

        /// <summary>Table "Name TYPE, ..." in base Base (made afresh once a run), through the library's CreateDB and CreateTable.</summary>
        public static void Table(string Base, string Table, string Columns, params object[][] Rows)
        {
            Directory.CreateDirectory(Folder);
            if (Made.Add(Base))
                foreach (var Old in Directory.GetFiles(Folder, Base + ".db3*")) System.IO.File.Delete(Old);
            var Cols = Columns.Split(',').Select(C => C.Trim().Split(' ')).ToArray();
            var Log = "";
            Assert.True(SQLite.Create.CreateDB(Base));
            Assert.True(SQLite.Create.CreateTable(Base, Table, Cols.Select(C => C[0]).ToArray(),
                Cols.Select(C => C[1]).ToArray(), new string[Cols.Length], "", ref Log));
            using (var Connection = new SQLiteConnection("Data Source=" + Path.Combine(Folder, Base + ".db3")))
            {
                Connection.Open();
                foreach (var Row in Rows)
                    using (var Insert = new SQLiteCommand("INSERT INTO [" + Table + "] VALUES (" +
                        string.Join(",", Row.Select((Value, I) => "@p" + I)) + ")", Connection))
                    {
                        for (var I = 0; I < Row.Length; I++) Insert.Parameters.AddWithValue("@p" + I, Row[I]);
                        Insert.ExecuteNonQuery();
                    }
            }
        }

        private static readonly Lazy<bool> References = new Lazy<bool>(() =>
        {
            Table("Dictionary", "Holidays", "HoliDATE DATE", new object[] { UnixTime(2024, 3, 8) });
            Table("Dictionary", "Events", "EventID TEXT, TIP_OP TEXT, RSMO INTEGER, RPOLIC INTEGER, Priority INTEGER",
                new object[] { "П010", "П01", 1, 1, 2 }, new object[] { "П020", "П01", 1, 1, 1 });
            Table("Dictionary", "FormPolic", "FormPolicID INTEGER, FPOLIC INTEGER, PlasticAPP INTEGER",
                new object[] { 5, 3, 0 }, new object[] { 6, 3, 1 });
            Table("Dictionary", "F002", "OGRN TEXT, TF_OKATO INTEGER, NAM_SMOK TEXT",
                new object[] { "1027739008440", 94000, "СМО Регион" });
            Table("Names", "IM", "IM TEXT, W TEXT", new object[] { "Иван", "1" }, new object[] { "Мария", "2" });
            Table("Names", "OT", "OT TEXT, W TEXT", new object[] { "ИВАНОВИЧ", "1" }, new object[] { "ИВАНОВНА", "2" });
            Table("Polis", "TempSV", "OGRN TEXT, StartNum INTEGER, EndNum INTEGER, ID INTEGER",
                new object[] { "1027739008440", 1000, 2000, 1 });
            Table("Polis", "TempSVtoPRZ", "NPOLIC INTEGER, StatusID TEXT, DBEG DATE, PRZ TEXT, CounterUpdate INTEGER",
                new object[] { 1500, "1", UnixTime(2024, 1, 10), "001", 1 },
                new object[] { 1500, "2", UnixTime(2024, 1, 15), "002", 2 });
            Table("FIAS", "LEVEL1", "OKATO TEXT, OFFNAME TEXT, SHORTNAME TEXT",
                new object[] { "94401000000", "Курганская", "обл" });
            Table("Logins", "UserLevels", "UserLevelID INTEGER, UserLevelName TEXT", new object[] { 3, "Эксперт" });
            Table("Lists", "Users", "UserID INTEGER, FIO TEXT, PRZDefault TEXT, UserLevelID INTEGER, Enabled INTEGER",
                new object[] { 1, "Петров П.П.", "001", 3, 1 }, new object[] { 2, "Сидоров С.С.", "002", 1, 1 });
            Table("Lists", "Filials", "PRZ TEXT, FilialName TEXT, Address TEXT, Enabled INTEGER",
                new object[] { "001", "Центральный", "ул. Ленина, 1", 1 }, new object[] { "002", "Закрытый", "-", 0 });
            Table("Lists", "F003", "MCOD TEXT, NAM_MOK TEXT, MP TEXT",
                new object[] { "450001", "Больница №1", "1" }, new object[] { "450002", "Без МП", "" });
            Table("Lists", "RegExpert", "N_EXPERT TEXT, FAM TEXT, IM TEXT, OT TEXT, SPEC_NAMES TEXT",
                new object[] { "E1", "Иванов", "Иван", "Иванович", "терапия" });
            return true;
        });

        /// <summary>The reference bases that the program downloads, with the rows the tests read.</summary>
        public static void EnsureReferences() => _ = References.Value;
    }
}
