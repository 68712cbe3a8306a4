using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NSClassDataBase;
using Xunit;

namespace NSClass.Tests
{
    public class LookupTests
    {
        public LookupTests() => Bases.EnsureReferences();

        private static string[] Items(ComboBox Box) => Box.Items.Cast<object>().Select(I => I.ToString()).ToArray();

        [Fact]
        public void ListsFillComboBoxAndArrays()
        {
            string[] ID = new string[0], Name = new string[0];
            var Box = new ComboBox();
            Assert.True(SQLite.GET.GetLists("Lists", "Filials", ref ID, ref Name, ref Box, false));
            Assert.Equal(new[] { "001" }, ID);
            Assert.Equal(new[] { "001: Центральный (ул. Ленина, 1)" }, Name);
            Assert.Equal(Name, Items(Box));

            Assert.True(SQLite.GET.GetLists("Lists", "Users", ref ID, ref Name, ref Box, true));
            Assert.Equal(new[] { "1", "2" }, ID.Skip(1));
            Assert.Equal(new[] { "", "Петров П.П. (001)", "Сидоров С.С. (002)" }, Items(Box));

            Assert.True(SQLite.GET.GetLists("Lists", "LPU", ref ID, ref Name, ref Box, false));
            Assert.Equal(new[] { "450001: Больница №1" }, Items(Box));
            Assert.Equal("Больница №1", Name[0]);

            Assert.True(SQLite.GET.GetLists("Lists", "RegExpert", ref ID, ref Name, ref Box, false));
            Assert.Equal(new[] { "Иванов Иван Иванович (терапия)" }, Items(Box));

            Assert.True(SQLite.GET.GetLists("Lists", "UserExperts", ref ID, ref Name, ref Box, false));
            Assert.Equal(new[] { "Эксперт Петров П.П." }, Items(Box));
        }

        [Fact]
        public void ListsWithMoreColumns()
        {
            string[] ID = new string[0], C1 = new string[0], C2 = new string[0], C3 = new string[0], C4 = new string[0];
            var Box = new ComboBox();
            Assert.True(SQLite.GET.GetLists("Lists", "Users", ref ID, ref C1, ref C2, ref Box, true));
            Assert.Equal(new[] { null, "2" }, new[] { ID[0], ID[2] });
            Assert.Equal(new[] { "", "Петров П.П.", "Сидоров С.С." }, Items(Box));
            Assert.Equal("002", C2[2]);

            Assert.True(SQLite.GET.GetLists("Lists", "UserExperts", ref ID, ref C1, ref C2, ref C3, ref Box, false));
            Assert.Equal(new[] { "1", "Петров П.П.", "001", "3" }, new[] { ID[0], C1[0], C2[0], C3[0] });

            Assert.True(SQLite.GET.GetLists("Lists", "RegExpert", ref ID, ref C1, ref C2, ref C3, ref C4, ref Box, false));
            Assert.Equal(new[] { "E1", "Иванов", "Иван", "Иванович", "терапия" }, new[] { ID[0], C1[0], C2[0], C3[0], C4[0] });
            Assert.Equal(new[] { "Иванов" }, Items(Box));

            Assert.False(SQLite.GET.GetLists("Lists", "Users", ref ID, ref C1, ref C2, ref C3, ref C4, ref Box, false));
        }

        [Fact]
        public void WorkDayStepsOverHolidays()
        {
            var Culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
            try
            {
                Assert.Equal("07.03.2024", SQLite.GET.GetWorkDay("07.03.2024", 1));
                Assert.Equal("09.03.2024", SQLite.GET.GetWorkDay("07.03.2024", 2));
                Assert.Equal("06.03.2024", SQLite.GET.GetWorkDay("09.03.2024", -2));
                Assert.Equal("07.03.2024", SQLite.GET.GetWorkDay("09.03.2024", -1));
                Assert.Equal("", SQLite.GET.GetWorkDay("not a date", 2));
                Assert.True(SQLite.ExecSQL("Dictionary", "DELETE FROM Holidays"));
                Assert.Equal("08.03.2024", SQLite.GET.GetWorkDay("07.03.2024", 2));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = Culture;
                SQLite.ExecSQL("Dictionary", "DELETE FROM Holidays; INSERT INTO Holidays VALUES (" + Bases.UnixTime(2024, 3, 8) + ")");
            }
        }

        [Fact]
        public void DictionaryCodes()
        {
            Assert.Equal("П020", SQLite.GET.DetectEventID("П01", "1", "1"));
            Assert.Equal("", SQLite.GET.DetectEventID("П02", "1", "1"));
            Assert.Equal("5", SQLite.GET.DetectFormPolicID("3", ""));
            Assert.Equal("6", SQLite.GET.DetectFormPolicID("3", "1"));
            Assert.Equal("0", SQLite.GET.DetectFormPolicID("9", "0"));
        }

        [Fact]
        public void GenderFromNameAndPatronymic()
        {
            Assert.Equal("1", SQLite.GET.DetectW("Иван", "Иванович", ""));
            Assert.Equal("2", SQLite.GET.DetectW("Мария", "ивановна", ""));
            Assert.Equal("", SQLite.GET.DetectW("Иван", "Ивановна", ""));
            Assert.Equal("1", SQLite.GET.DetectW("Ян", "Иванович", ""));
        }

        [Fact]
        public void InsurerData()
        {
            Assert.Equal("СМО Регион", SQLite.GET.GetDataSMO("NAM_SMOK", "1027739008440", "94000"));
            Assert.Equal("СМО Регион", SQLite.GET.GetDataSMO("NAM_SMOK", "1027739008440", "94401"));
            Assert.Equal("", SQLite.GET.GetDataSMO("NAM_SMOK", "1027739008440", "45000"));
            Assert.Equal("", SQLite.GET.GetDataSMO("NAM_SMOK", "", "94000"));
            Assert.Equal("1027739008440", SQLite.GET.GetSMOtoTempSV("1500"));
            Assert.Equal("", SQLite.GET.GetSMOtoTempSV("2500"));
        }

        [Fact]
        public void TemporaryCertificateStatus()
        {
            string DBEG = "", StatusID = "", PRZ = "";
            Assert.True(SQLite.GET.GetStatusTempSVFromDictionary("1500", ref DBEG, ref StatusID, ref PRZ));
            Assert.Equal(new DateTime(2024, 1, 15, 12, 0, 0).ToString(), DBEG);
            Assert.Equal("2", StatusID);
            Assert.Equal("002", PRZ);
        }

        [Fact]
        public void RegionName()
        {
            Assert.Equal("Курганская обл", SQLite.GET.GetRegionNameFromFIAS("94401123"));
            Assert.Equal("", SQLite.GET.GetRegionNameFromFIAS("0"));
            Assert.Equal("", SQLite.GET.GetRegionNameFromFIAS("45000"));
        }
    }
}
