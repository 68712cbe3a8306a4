/*
 * Stores named text settings in a SQLite file under the application's db folder, and looks up
 * document numbers in per-series CSV files. CreateDB has to run before the other calls: it checks
 * that the SQLite assemblies sit beside the executable, creates the folder and, only when the file
 * is absent, the file with a Variable table of text key/value pairs. GetVariable and SaveVariable
 * each open and dispose their own connection per call, so they share no connection state.
 * SaveVariable replaces a value by deleting the key and then inserting it again. CheckBannedDocs
 * reads the CSV named after the series and reports whether the number appears in it, showing a
 * dialog when the file is missing or an error occurs.
 */
using System;
using System.Data.Common;
using System.Data.SQLite;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

namespace NSClassDataBase
{
    public class LiteSQL9
    {
        public static bool CreateDB()
        {
            
            //Проверка библиотек
            if (!File.Exists(Application.StartupPath + "\\SQLite.Interop.dll")) { return false; }
            if (!File.Exists(Application.StartupPath + "\\System.Data.SQLite.dll")) { return false; }
            if (!File.Exists(Application.StartupPath + "\\System.Data.SQLite.EF6.dll")) { return false; }
            if (!File.Exists(Application.StartupPath + "\\System.Data.SQLite.Linq.dll")) { return false; }
            // - - - создание базы данных, проверка папок - - -
            
            //Проверка папки БД
            if (!Directory.Exists(Application.StartupPath + "\\db")) { Directory.CreateDirectory(Application.StartupPath + "\\db"); }

            string sFile = Application.StartupPath + "\\db\\Settings.db3";
            //если база есть, то выходим: сохранённые переменные остаются
            if (File.Exists(sFile)) { return true; }
            SQLiteConnection.CreateFile(sFile);

            var cnn = new SQLiteConnection(string.Format("Data Source={0};", sFile));
            // With ID as primary key there is at most one row per name, which is why SaveVariable
            // deletes before inserting.
            SQLiteCommand cmdToCreate = new SQLiteCommand("CREATE TABLE Variable (ID Text PRIMARY KEY, VALUE TEXT);", cnn);
            
            cnn.Open();
            cmdToCreate.ExecuteNonQuery();
            cnn.Close();

            cmdToCreate.Dispose(); 
            cnn.Dispose();
            return true;

        }

        public static string GetVariable(string Variable)
        {
            // When no row matches, the method returns this empty string, the same result as for a
            // stored empty value.
            string ret = "";
            string sFile = Application.StartupPath + "\\db\\Settings.db3";
            
            var cnn = new SQLiteConnection(string.Format("Data Source={0};", sFile));

            SQLiteCommand sql_cmd = new SQLiteCommand("SELECT VALUE FROM Variable where ID = @id;", cnn);
            // A null name is searched as the empty string, matching how SaveVariable stores null
            // names.
            sql_cmd.Parameters.AddWithValue("@id", Variable ?? "");

            cnn.Open();
            SQLiteDataReader sqlReader = sql_cmd.ExecuteReader();
            if (sqlReader.HasRows)
            {
                foreach (DbDataRecord rec in sqlReader)
                {
                    ret = rec["VALUE"].ToString();
                }
            }

            cnn.Close();
            sql_cmd.Dispose();
            cnn.Dispose();
            return ret;
        }

        public static bool SaveVariable(string VarName, string Value)
        {
            // Deleting and then inserting acts as an upsert. The two statements run on separate
            // opens of one connection, with no transaction between them.
            string strDel = "DELETE FROM Variable where ID=@id;";
            string strIns = "INSERT INTO Variable (VALUE,ID ) VALUES (@value,@id);";

            string sFile = Application.StartupPath + "\\db\\Settings.db3";

            var cnn = new SQLiteConnection(string.Format("Data Source={0};", sFile));

            SQLiteCommand sql_cmd = new SQLiteCommand(strDel, cnn);
            sql_cmd.Parameters.AddWithValue("@id", VarName ?? "");

            cnn.Open();
            sql_cmd.ExecuteNonQuery();
            cnn.Close();
            sql_cmd.Dispose();


            // The closed connection object is reused, and a fresh command binds both parameters
            // again.
            sql_cmd = new SQLiteCommand(strIns, cnn);
            sql_cmd.Parameters.AddWithValue("@value", Value ?? "");
            sql_cmd.Parameters.AddWithValue("@id", VarName ?? "");
            cnn.Open();
            sql_cmd.ExecuteNonQuery();
            cnn.Close();
            sql_cmd.Dispose();
            cnn.Dispose();

            // The result is true whenever the method returns, because database failures propagate
            // as exceptions.
            return true;
        }

        //Возвращают Фальш, только при корректной проверке.
        public static bool CheckBannedDocs(string DocSer, string DocNum)
        {

            // Any exception, including one from a null DocSer or DocNum, reaches the catch block,
            // which shows an error dialog and returns false.
            try
            {
                // The length is checked before spaces are removed. For example, "45 0" has length
                // 4 and passes this check, then becomes "450".
                if (DocSer.Length < 4) { return false; }
                if (DocNum.Length != 6) { return false; }

                //Удаляем лишние символы из серии на всякий случай
                DocSer = DocSer.Replace(" ", "");


                // For example, series "45 01" becomes "4501" and selects
                // db\CSV\BannedDocs4501.csv.
                string pathToBannedFile = Application.StartupPath + "\\db\\CSV\\BannedDocs" + DocSer + ".csv";

                if (!File.Exists(pathToBannedFile))
                {
                    NSDialog.FDialog NewDialog2 = new NSDialog.FDialog();
                    NewDialog2.DlgIcon.ImageLocation = Application.StartupPath + @"\Image\IconsDialog\Warning.png";
                    NewDialog2.Message.AppendText("Не удалось проверить паспорт на недействительность, поскольку файл с нужным регионом отсутствует: " + pathToBannedFile);
                    NewDialog2.UserAnswer.Items.Add("- ОК.");
                    NewDialog2.ShowDialog();
                    return false;
                }

                // Lines are decoded as Windows-1251 and compared untrimmed, so a line only matches
                // when it equals the number exactly. A line such as "123456 " does not match
                // "123456".
                foreach (string line in System.IO.File.ReadLines(pathToBannedFile, System.Text.Encoding.GetEncoding(1251)))
                {
                    if (line == DocNum)
                    {
                        return true;
                    }
                }

                // Here false means the number was not in the list; earlier returns give false for
                // short input, a missing file or an error.
                return false;
            }
            catch (Exception e)
            {
                NSDialog.FDialog NewDialog = new NSDialog.FDialog();
                NewDialog.DlgIcon.ImageLocation = Application.StartupPath + @"\Image\IconsDialog\Error.png";
                NewDialog.Message.AppendText("При проверке паспортных данных на недействительность произошла ошибка: " + e.ToString());
                NewDialog.UserAnswer.Items.Add("- ОК.");
                NewDialog.ShowDialog();
                return false;
            }
        }

    }
}
