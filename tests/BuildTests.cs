using NSClassDataBase;
using Xunit;

namespace NSClass.Tests
{
    public class BuildTests
    {
        [Fact]
        public void LoadsSQLiteAndCreatesSettingsBase()
        {
            Assert.True(LiteSQL9.CreateDB());
            var Log = "";
            Assert.True(SQLite.CheckTable("Settings", "Variable", ref Log));
        }
    }
}
