using System;
using System.IO;
using System.Windows.Forms;
using NSClassDataBase;

namespace Example
{
    /// <summary>
    /// Saves the value given on the command line as the setting LastValue of the Settings base,
    /// reads it back, then lists the tables of that base and its Variable rows.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("Usage: Example.exe VALUE");
                return 2;
            }
            Directory.CreateDirectory(Application.StartupPath + "\\db");

            Console.WriteLine("LastValue before: " + SQLite.Settings.Load("LastValue"));
            SQLite.Settings.Save("LastValue", args[0]);
            Console.WriteLine("LastValue after:  " + SQLite.Settings.Load("LastValue"));

            string[] Tables = new string[0];
            SQLite.GET.GetTablesFromDB("Settings", ref Tables);
            Console.WriteLine("Tables of db\\Settings.db3: " + string.Join(", ", Tables));

            string[] ColName = new string[0], ColType = new string[0], Records = new string[0];
            SQLite.GET.GetDataFromTable("SELECT ID, VALUE FROM Variable ORDER BY ID", "Settings",
                ref ColName, ref ColType, ref Records);
            Console.WriteLine(string.Join("|", ColName));
            foreach (var Record in Records) Console.WriteLine(Record);
            return 0;
        }
    }
}
