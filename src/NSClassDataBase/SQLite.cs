/*
 * Reads and writes SQLite database files named "<name>.db3" in the "db" folder under
 * Application.StartupPath, turning a short base name into that path on nearly every call. Each
 * call opens its own SQLiteConnection, runs one statement or a short sequence, and closes it. No
 * state is kept between calls except the files themselves. Most failures are caught and shown to
 * the user in an NSDialog.FDialog, and the method then returns false or an empty string instead of
 * throwing. Reads go through the GET.GetDataFromTable overloads, which return rows as "|"-joined
 * strings that GET.GetRecordFromField splits again by column name. Writes go through ExecSQL, and
 * Settings, GetVariable and SaveVariable keep key/value pairs in a Variable table that is created
 * on demand through CheckTable and Create.CreateDB.
 */
using Microsoft.CSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Web;

using System.Data.SQLite;
using System.Security.Cryptography;


namespace NSClassDataBase
{
    /// <summary>
    /// Holds only static members. The nested Settings, Create and GET classes call back into the
    /// outer members (ExecSQL, CheckTable, GetVariable, SaveVariable) and into each other.
    /// </summary>
    public class SQLite
    {
        //------------------------------------------
        internal static Boolean CheckIndexSQLite(string BaseName, string NameIndex)
        {

            // Starts empty because the single-record GetDataFromTable overload leaves it empty
            // when no row matches or the query fails, so any non-empty value means sqlite_master
            // listed the index.
            string TempID = "";
            //делаем запрос к базе
            string Query = "SELECT name FROM sqlite_master WHERE type = \"index\" and name = \"" + NameIndex + "\"";
            // BaseName is passed as a short name, and the overload expands it to the .db3 path
            // itself because the name has no backslash.
            NSClassDataBase.SQLite.GET.GetDataFromTable(Query, BaseName, ref TempID);
            // A match returns the index name (column 0 of the row), so TempID is non-empty only
            // when the index exists.
            if (TempID != "")
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        //---------------------------------------
        internal static Boolean CheckExistBase(string NameBase)
        {
            //выясняем есть ли такая база SQLite
            if (!File.Exists(Application.StartupPath + "\\db\\" + NameBase + ".db3")) { return false;} else return true;
            
        }// el и проверка базы
      

        //----------------------------
        public static bool ExecSQL(string BaseName,string Query)
        {
            //проверяем есть ли такая база sqlite
            BaseName = Application.StartupPath + "\\db\\" + BaseName + ".db3";
            // BaseName now holds the full file path. A missing file returns false at once, with no
            // dialog, and the base is not created here, unlike CheckTable, which creates a missing
            // base first.
            if (!File.Exists(BaseName))
            {
                return false;
            }
            // A new connection is made per call, so several ExecSQL calls in a row each open and
            // close the file separately.
            SQLiteConnection mSQLiteConnection = new SQLiteConnection(String.Format("Data Source={0};", BaseName));

            SQLiteCommand mSQLiteCommand = new SQLiteCommand(("PRAGMA journal_mode=WAL; begin transaction; " + Query + "; commit;"),mSQLiteConnection);

            try
            {
                // Makes the connection wait up to this busy timeout when another connection holds
                // the file locked, instead of failing at once.
                mSQLiteConnection.BusyTimeout = 300;
                mSQLiteConnection.Open();
                // ExecuteNonQuery runs every statement in the command text in order. An error in
                // any of them throws and lands in the catch below.
                mSQLiteCommand.ExecuteNonQuery();
                mSQLiteConnection.Close();
                mSQLiteConnection.Dispose();

                // True only means the whole command ran without an exception. The number of
                // affected rows is not checked.
                return true;
            }
            catch (Exception ex)
            {
                // The first dialog shows the full base path and the failing query text. Choosing
                // the second answer opens a second dialog with the full exception text.
                NSDialog.FDialog ShowDialogError = new NSDialog.FDialog();
                ShowDialogError.DlgIcon.ImageLocation = Application.StartupPath + "\\Image\\IconsDialog\\Error.png";
                ShowDialogError.Message.AppendText("Произошла ошибка при выполнении запроса. ");
                ShowDialogError.Message.AppendText("\r\nИмя базы: " + BaseName);
                ShowDialogError.Message.AppendText("\r\nПоследний запрос:\r\n");
                ShowDialogError.Message.AppendText(Query);
                ShowDialogError.UserAnswer.Items.Add("- Сообщу администратору.");
                ShowDialogError.UserAnswer.Items.Add("- Показать расширенную ошибку.");
                ShowDialogError.ShowDialog();
                // Index 1 is the second item added above, "show extended error". Any other choice,
                // or closing the dialog, skips the detail view.
                if (ShowDialogError.UserAnswer.SelectedIndex == 1)
                {
                    ShowDialogError = new NSDialog.FDialog();
                    ShowDialogError.DlgIcon.ImageLocation = Application.StartupPath + "\\Image\\IconsDialog\\Error.png";
                    ShowDialogError.Message.AppendText(ex.ToString());
                    ShowDialogError.UserAnswer.Items.Add("- ОК.");
                    ShowDialogError.ShowDialog();

                }
                // The connection is closed and disposed on the error path too, so the file is
                // released before false is returned.
                mSQLiteConnection.Close();
                mSQLiteConnection.Dispose();
                return false;
            }
        }
        
        //-------------------
        public static Boolean CheckTable(string BaseName, string NameTable, ref string CurLog)
        {
            //выясняем есть ли такая база SQLite
            if (!File.Exists(Application.StartupPath + "\\db\\" + BaseName + ".db3"))
            {
                // A missing base is created with an empty Variable table. If creation fails,
                // CreateDB has already shown its own dialog, and false is returned before any
                // query runs.
                if (!NSClassDataBase.SQLite.Create.CreateDB(BaseName)) return false;
            }
            // From here BaseName is the full path. Errors while opening or querying are not caught
            // in this method and reach the caller.
            BaseName = Application.StartupPath + "\\db\\" + BaseName + ".db3";
            //и ещё проверяем есть ли таблица в базе
            string TableNameCheck = "";
            SQLiteConnection mSQLiteConnection = new SQLiteConnection(string.Format("Data Source={0};", BaseName));
            // Both sides are compared upper-cased, so the table check ignores case. For example,
            // NameTable " variable " is trimmed and upper-cased to "VARIABLE", which matches a
            // table named "Variable".
            SQLiteCommand mSQLiteCommand = new SQLiteCommand("SELECT count(*) as C FROM sqlite_master WHERE type='table' AND Upper(name)=@Name", mSQLiteConnection);
            // The name is bound as a parameter, so quotes inside NameTable do not change the SQL
            // text.
            mSQLiteCommand.Parameters.AddWithValue("@Name", NameTable.ToUpper().Trim());
            mSQLiteConnection.Open();
            SQLiteDataReader mSQLiteDataReader = mSQLiteCommand.ExecuteReader();
            // count(*) always yields exactly one row, so the loop runs once and leaves the count
            // as text.
            if (mSQLiteDataReader.HasRows)
            {
                foreach (System.Data.Common.DbDataRecord row in mSQLiteDataReader)
                {
                    TableNameCheck = row["C"].ToString();
                }
            }
            mSQLiteConnection.Close();
            mSQLiteCommand.Dispose();
            mSQLiteConnection.Dispose();

            // Only a count of exactly "1" returns true. With the case-insensitive match, a file
            // holding two tables whose names differ only in case would give "2" and return false.
            if (TableNameCheck == "1")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        

        // >> Переменные БД
        public class Settings
        {
            //--------
            public static string Load(string Var)
            {
                // Reads from the "Settings" base. GetVariable matches the key without regard to
                // case, so Load("theme") and Load("THEME") return the same value.
                return NSClassDataBase.SQLite.GetVariable("Settings", Var);
            }

            //--------
            public static bool Save(string Var, string Value)
            {
                // Writes to the same "Settings" base that Load reads. A missing key is inserted
                // and an existing one is updated by SaveVariable.
                return NSClassDataBase.SQLite.SaveVariable("Settings", Var.ToUpper(), Value);
            }

        }// el
        //-------------
        public static string GetVariable(string BaseName, string Variable)
        {
            // Stays "" when the key is absent, when the read fails or when the stored VALUE is
            // NULL (DBNull prints as ""), so callers cannot tell these cases apart.
            string Value = "";

            //если не нашли таблицы в базе диалогов, то создадим её
            string tLog = "";
            // CheckTable creates the base file as well when it is missing. The extra CREATE TABLE
            // runs only when the base exists but lacks a Variable table.
            if (!CheckTable(BaseName, "Variable", ref tLog))
            {
                // Same schema that Create.CreateDB writes into a new base, so both paths give an
                // identical Variable table.
                ExecSQL(BaseName, "CREATE TABLE Variable (ID Text PRIMARY KEY, VALUE TEXT);");
            }
            // BaseName is expanded only after the CheckTable and ExecSQL calls, because both of
            // them expect the short name.
            BaseName = Application.StartupPath + "\\db\\" + BaseName + ".db3";
            SQLiteConnection mSQLiteConnection = new SQLiteConnection(string.Format("Data Source={0}", BaseName));
            // LIKE with an upper-cased parameter matches keys without regard to case. A "%" or "_"
            // inside the key acts as a wildcard and can match other keys.
            SQLiteCommand mSQLiteCommand = new SQLiteCommand("SELECT VALUE FROM Variable where UPPER(ID) like @ID;", mSQLiteConnection);
            mSQLiteCommand.Parameters.AddWithValue("@ID", Variable.ToUpper());
            try
            {
                mSQLiteConnection.Open();
                SQLiteDataReader mSQLiteDataReader = mSQLiteCommand.ExecuteReader();
                // If several keys match, for example through a wildcard, the loop leaves the value
                // of the last row read.
                if (mSQLiteDataReader.HasRows)
                {
                    foreach (System.Data.Common.DbDataRecord row in mSQLiteDataReader)
                    {
                        Value = row["VALUE"].ToString();

                    }

                }
                mSQLiteConnection.Close();
                mSQLiteCommand.Dispose();
                mSQLiteConnection.Dispose();
                // The reader is closed only after its connection has been closed. Any exception
                // from that call is ignored so that it cannot turn a read that succeeded into the
                // error path.
                try { mSQLiteDataReader.Close(); } catch { }

            }
            catch
            {
                // Errors are swallowed without a dialog. The caller just gets "" (or a value
                // already read before the failure).
                mSQLiteCommand.Dispose();
                mSQLiteConnection.Dispose();
            }

            return Value;
        }// el

        //-------------
        public static bool SaveVariable(string BaseName, string ID, string Value)
        {
            // The key is trimmed, upper-cased and has each ' doubled so it fits inside a quoted
            // SQL literal. For example, " o'k " becomes "O''K". The upper-casing matches the
            // UPPER(ID) lookups in GetVariable.
            string SafeID = ID.Trim().ToUpper().Replace("'", "''");
            // The value is trimmed but keeps its case, so leading and trailing spaces are not
            // stored. GetVariable returns the trimmed text.
            string SafeValue = Value.Trim().Replace("'", "''");
            string Query = "";
            // GetInfoByID builds "SELECT count (*) as C FROM Variable Where UPPER(ID) like 'KEY'".
            // "0" means no such key, so a row is inserted. Any other result, including "" when the
            // lookup fails, takes the UPDATE branch.
            if (GET.GetInfoByID(BaseName, "Variable", "count (*) as C", "UPPER(ID)", "'" + SafeID + "'") == "0")
            {
                // The stored ID is the upper-cased key, so later lookups that upper-case their
                // input match it.
                Query = "INSERT INTO Variable (ID,VALUE) VALUES ('" + SafeID + "', '" + SafeValue + "');";
            }
            else
            {
                // LIKE is used here too, so a wildcard in the key can update several rows at once.
                Query = "UPDATE Variable SET VALUE= '" + SafeValue + "' WHERE Upper(ID) like '" + SafeID + "';";
            }
            // Returns ExecSQL's result. This is false when the base file does not exist, because
            // this method does not create the base.
            return ExecSQL(BaseName, Query);
        }// el

        //---------------
        //----
        public class Create
        {
            /// <summary>
            /// Returns true without touching the file when the base already exists. It does not
            /// check whether that file holds a Variable table.
            /// </summary>
            public static Boolean CreateDB(string BaseName)
            {
                // Every step is inside the try, so a missing "db" folder, a locked file or a
                // failing CREATE TABLE all end in the dialog and a false result.
                try
                {
                    //если база есть, то выходим
                    if (File.Exists(Application.StartupPath + "\\db\\" + BaseName + ".db3")) return true;
                    // CreateFile makes an empty database file at the path. The folder must already
                    // exist, or the call throws into the catch below.
                    SQLiteConnection.CreateFile(Application.StartupPath + "\\db\\" + BaseName + ".db3");
                    //и создаём базу
                    BaseName = Application.StartupPath + "\\db\\" + BaseName + ".db3";
                    SQLiteConnection mSQLiteConnection = new SQLiteConnection(String.Format("Data Source={0};", BaseName));
                    // Every new base starts with the Variable table, so GetVariable and
                    // SaveVariable work on it without further setup.
                    SQLiteCommand mSQLiteCommand = new SQLiteCommand("CREATE TABLE Variable (ID Text PRIMARY KEY, VALUE TEXT);", mSQLiteConnection);
                    mSQLiteConnection.Open();
                    mSQLiteCommand.ExecuteNonQuery();
                    mSQLiteConnection.Close();
                    // Returns true only after the CREATE TABLE has run. The connection is closed
                    // before returning.
                    return true;
                }
                catch (Exception ex)
                {
                    NSDialog.FDialog ShowDialogError = new NSDialog.FDialog();
                    ShowDialogError.DlgIcon.ImageLocation = Application.StartupPath + "\\Image\\IconsDialog\\Error.png";
                    // Only ex.Message is shown here, without the option of full exception details
                    // that ExecSQL offers.
                    ShowDialogError.Message.AppendText("При создании базы " + BaseName + " произошла ошибка: " + ex.Message);
                    ShowDialogError.UserAnswer.Items.Add("- ОК.");
                    ShowDialogError.ShowDialog();
                    return false;
                }

            }//el

            //---- Создание таблиц    
            public static bool CreateTable(string BaseName, string NameTable, string[] ColName, string[] ColType, string[] ColLength, string ColIndex, ref string CurLog)
            {
                try
                {
                    // An existing table returns true at once. Its columns are not compared with
                    // ColName and ColType, and no indexes are added. CheckTable also creates the
                    // base file if it is missing.
                    if (NSClassDataBase.SQLite.CheckTable(BaseName, NameTable, ref CurLog)) return true;
                    //теперь создаём новую таблиу
                    BaseName = Application.StartupPath + "\\db\\" + BaseName + ".db3";
                    SQLiteConnection mSQLiteConnection = new SQLiteConnection(string.Format("Data Source={0};", BaseName));

                    // CurLog is shared through ref with the caller, so text appended here
                    // accumulates across calls.
                    CurLog += ": Создаем таблицу";
                    // Table and column names are wrapped in [ ] so names with spaces or reserved
                    // words are accepted. A "]" inside a name would end the bracket early.
                    string Query = "Create table [" + NameTable + "] (";
                    SQLiteCommand mSQLiteCommand;

                    // ColType must have at least as many entries as ColName. Otherwise ColType[i]
                    // throws and the catch reports the error. ColLength is not read.
                    for (int i = 0; i < ColName.Length; i++)
                    {
                        if (i > 0) Query += " , ";
                        Query += "[" + ColName[i] + "]";
                        // A type containing "DATE" in any case gets "int" written before it.
                        // SQLite gives a declared type containing "INT" integer affinity. For
                        // example, ColName {"ID","DBEG"} with ColType {"TEXT","DATE"} gives
                        // "Create table [T] ([ID] TEXT , [DBEG] int DATE);".
                        if (ColType[i].ToUpper().IndexOf("DATE") >= 0)
                        {
                            Query += " int";
                        }
                        // The type is written after the optional "int", so multi-word types such
                        // as "int DATE" come out as one declared type.
                        Query += " " + ColType[i];
                    }
                    // Example without date columns: ColName {"A","B"} and ColType
                    // {"TEXT","INTEGER"} give "Create table [T] ([A] TEXT , [B] INTEGER);".
                    Query += ");";

                    mSQLiteCommand = new SQLiteCommand(Query, mSQLiteConnection);
                    mSQLiteConnection.Open();
                    mSQLiteCommand.ExecuteNonQuery();
                    mSQLiteConnection.Close();

                    //наложим индекс на таблицу
                    CreateIndex(Path.GetFileNameWithoutExtension(BaseName), NameTable, ColIndex);

                    return true;
                }
                catch (Exception ex)
                {
                    NSDialog.FDialog ShowDialogError = new NSDialog.FDialog();
                    ShowDialogError.DlgIcon.ImageLocation = Application.StartupPath + "\\Image\\IconsDialog\\Error.png";
                    // NameTable and the full base path are both shown so the user can tell which
                    // table failed.
                    ShowDialogError.Message.AppendText("При создании таблицы " + NameTable + " в " + BaseName + " произошла ошибка: " + ex.Message);
                    ShowDialogError.UserAnswer.Items.Add("- ОК.");
                    ShowDialogError.ShowDialog();
                    return false;
                }

            }//el

            //------------
            public static Boolean CreateIndex(string Filename, string NameTable, string ColIndex)
            {
                // An empty column list needs no work and counts as success.
                if (ColIndex == "") return true;

                try
                {
                    //сначала создадим индексы
                    string[] IndexCol = ColIndex.Split(',');
                    // Each comma-separated entry gets its own single-column index. Entries are not
                    // trimmed, so "A, B" yields the column names "A" and " B".
                    for (int i = 0; IndexCol.Length > i; i++)
                    {
                        // Empty entries are skipped, so doubled or trailing commas such as "A,,B,"
                        // still give just two indexes.
                        if (IndexCol[i] == "") continue;
                        {
                            // Index names follow the pattern INDEX_<table>_<column>. An index with
                            // that name already in the base is skipped, so calling this again on
                            // the same table adds nothing twice.
                            if (SQLite.CheckIndexSQLite(Filename, "INDEX_" + NameTable + "_" + IndexCol[i])) continue;
                            // The column entry goes inside the parentheses as written, without
                            // brackets. For example, table "T" and entry "DBEG" give "CREATE INDEX
                            // [INDEX_T_DBEG] ON [T] (DBEG);".
                            string Query = "CREATE INDEX [INDEX_" + NameTable + "_" + IndexCol[i] + "] ON [" + NameTable + "] (" + IndexCol[i] + ");";
                            // ExecSQL shows its own dialog on failure and returns false. The loop
                            // ignores that result and goes on to the next column.
                            NSClassDataBase.SQLite.ExecSQL(Filename, Query);
                        }
                    }
                    // Returns true once the loop ends, whether or not each CREATE INDEX succeeded.
                    return true;
                }
                catch (Exception ex)
                {
                    NSDialog.FDialog ShowDialogError = new NSDialog.FDialog();
                    ShowDialogError.DlgIcon.ImageLocation = Application.StartupPath + "\\Image\\IconsDialog\\Error.png";
                    ShowDialogError.Message.AppendText("При создании индексов " + NameTable + " в " + Filename + " произошла ошибка: " + ex.Message);
                    ShowDialogError.UserAnswer.Items.Add("- ОК.");
                    ShowDialogError.ShowDialog();
                    return false;
                }

            }//el


        }// el
        //---- запросы на получение данных
        public class GET
        {
            public static string GetSMOtoTempSV(string NPOLIC)
            {
                // Stays "" when no range contains the number. The single-record overload resets
                // its ref argument to "" before reading.
                string OGRN = "";
                try
                {
                    //мы нашли временное свидетельство из источника СТРАХОВКА, надо найти кто выдал это свидетельство
                    string Query = " Select * from TempSV Where StartNum <= CAST(@NPOLIC AS NUMERIC) and EndNum >= CAST(@NPOLIC AS NUMERIC) order by ID desc limit 1";
                    // Finds the TempSV row whose StartNum..EndNum range contains the number,
                    // comparing numerically because of the CASTs, and takes the row with the
                    // highest ID. Only that row's first column comes back. Query errors are
                    // handled inside GetDataFromTable with its own dialog, so this catch only sees
                    // exceptions thrown outside that handler.
                    NSClassDataBase.SQLite.GET.GetDataFromTable(Query, "Polis", ref OGRN, new SQLiteParameter("@NPOLIC", NPOLIC));
                }
                catch (Exception ex)
                {
                    //если ошибка, то по-любому страховщик не заполнен
                    NSDialog.FDialog ShowDialogError = new NSDialog.FDialog();
                    ShowDialogError.DlgIcon.ImageLocation = Application.StartupPath + "\\Image\\IconsDialog\\Error.png";
                    ShowDialogError.Message.AppendText("Не удалось получить СМО из справочника временных свидетельств. Пожалуйста, сообщите администраторам о проблеме. ");
                    ShowDialogError.UserAnswer.Items.Add("- Сообщу администратору.");
                    ShowDialogError.UserAnswer.Items.Add("- Показать расширенную ошибку.");
                    ShowDialogError.ShowDialog();
                    if (ShowDialogError.UserAnswer.SelectedIndex == 1)
                    {
                        ShowDialogError = new NSDialog.FDialog();
                        ShowDialogError.DlgIcon.ImageLocation = Application.StartupPath + "\\Image\\IconsDialog\\Error.png";
                        ShowDialogError.Message.AppendText(ex.ToString());
                        ShowDialogError.UserAnswer.Items.Add("- ОК.");
                        ShowDialogError.ShowDialog();

                    }
                    return "";
                }
                // Returns the first column of the matched TempSV row as text.
                return OGRN;
            }
            //------------------------------------
            public static string GetWorkDay(string StartDate, int DayCount)
            {
                // Any exception, including a StartDate that DateTime.Parse cannot read, returns ""
                // instead of a date.
                try
                {
                    string[] TempDate = new string[0];
                    int CounterDay = 0;
                    // For a positive DayCount the counter starts at 1, so the start date itself
                    // can be the first working day counted. For zero or a negative DayCount it
                    // starts at 0.
                    if (DayCount > 0) CounterDay = 1;
                    // Parsed with the current culture, so the accepted input format follows the
                    // machine's settings.
                    DateTime BeginDate = DateTime.Parse(StartDate);
                    string Query = "SELECT HoliDATE FROM Holidays Order by HoliDATE";
                    // A negative DayCount only reverses the holiday order. The membership test
                    // below scans the whole list either way, so the order does not change the
                    // result.
                    if (DayCount < 0) Query += " desc";
                    // Holidays come from the Dictionary base as stored values. They are converted
                    // per comparison through NSClassText.Date.ConvertUnixTime.
                    NSClassDataBase.SQLite.GET.GetDataFromTable(Query, "Dictionary", ref TempDate);

                    // Only dates found in Holidays count as days off; weekdays are not checked.
                    // With no holidays, DayCount 2 from day D runs like this: counter 1, D is
                    // working, counter 2, move to D+1; D+1 is working, counter 3 > 2, stop. The
                    // result is D+1. DayCount 0 skips the loop and returns the start date.
                    while ((CounterDay <= DayCount & DayCount > 0) || (CounterDay >= DayCount & DayCount < 0))
                    {
                        bool CheckDay = false;
                        for (int i = 0; i < TempDate.Length; i++)
                        {
                            // Compares only the first ten characters of each date's
                            // current-culture string, so the time of day is ignored. Every holiday
                            // is converted again for every day checked.
                            if (BeginDate.ToString().Substring(0, 10) == NSClassText.Date.ConvertUnixTime(TempDate[i], true).ToString().Substring(0, 10)) CheckDay = true;
                        }
                        // A holiday leaves the counter unchanged, so the date keeps moving without
                        // using up a working day.
                        if (!CheckDay)
                        {
                            // не выходной день, проверяем только те дни что работают
                            if (DayCount > 0) CounterDay += 1;
                            if (DayCount < 0) CounterDay -= 1;
                        }
                        if (DayCount > 0)
                        {
                            // The date moves forward only while the counter has not passed
                            // DayCount, so the loop stops on the day that pushed it past. For
                            // example, DayCount 1 with a working start date returns the start date
                            // itself.
                            if (!(CounterDay > DayCount)) BeginDate = BeginDate.AddDays(1);
                        }
                        if (DayCount < 0)
                        {
                            // With no holidays, DayCount -1 from day D runs like this: counter 0,
                            // D is working, counter -1, move to D-1; D-1 is working, counter -2 <
                            // -1, stop. The result is D-1. If D is a holiday, the counter first
                            // reaches -1 on D-1, and the result is D-2.
                            if (!(CounterDay < DayCount)) BeginDate = BeginDate.AddDays(-1);
                        }
                    }
                    // Returns the first ten characters of the current-culture date string, the
                    // same slice used in the comparison above.
                    return BeginDate.ToString().Substring(0, 10);

                }
                catch
                {
                    return "";
                }


            }// el

            //-----------------------
            public static string DetectEventID(string TIP_OP, string RSMO, string RPOLIC)
            {
                // All three values are bound as parameters. RSMO and RPOLIC are cast to NUMERIC so
                // text input compares against numeric columns.
                string Query = "SELECT EventID FROM Events WHERE TIP_OP = @TIP_OP AND RSMO = CAST(@RSMO AS NUMERIC) and RPOLIC = CAST(@RPOLIC AS NUMERIC)";
                // Ties between matching events are settled by the lowest Priority value, and only
                // that single row is read.
                Query += " order by Priority limit 1 ";
                string TempRecords = "";
                NSClassDataBase.SQLite.GET.GetDataFromTable(Query, "Dictionary", ref TempRecords,
                    new SQLiteParameter("@TIP_OP", TIP_OP),
                    new SQLiteParameter("@RSMO", RSMO),
                    new SQLiteParameter("@RPOLIC", RPOLIC));
                // Returns "" when no event matches or the query fails.
                return TempRecords;
            }
            //----------------------
            public static string DetectFormPolicID(string FPOLIC, string PlasticAPP)
            {
                // An empty PlasticAPP is sent as "0", because CAST of an empty string would not
                // compare equal to a stored 0.
                if (PlasticAPP == "") PlasticAPP = "0";
                string Query = "SELECT FormPolicID FROM FormPolic WHERE FPOLIC = CAST(@FPOLIC AS NUMERIC) AND PlasticAPP = CAST(@PlasticAPP AS NUMERIC) limit 1 ";
                // The overload clears Record to "" before reading, so this "0" does not last
                // through the call. The check below brings it back.
                string TempRecords = "0";
                NSClassDataBase.SQLite.GET.GetDataFromTable(Query, "Dictionary", ref TempRecords,
                    new SQLiteParameter("@FPOLIC", FPOLIC),
                    new SQLiteParameter("@PlasticAPP", PlasticAPP));
                // No matching row, or a failed query, gives "0", so callers always get a value
                // they can use as an ID.
                if (TempRecords == "") TempRecords = "0";
                return TempRecords;
            }
            //----------------------
            public static string DetectW(string IM, string OT, string DefaultW)
            {
                string[] TempW = new string[0];

                //получим из справочни значение поля W исходя из OT
                string Query = "SELECT W FROM OT WHERE Upper(OT) =\"" + OT.ToUpper().Trim().Replace("\"", "\"\"") + "\"";
                NSClassDataBase.SQLite.GET.GetDataFromTable(Query, "Names", ref TempW);
                string OW = "";

                // If any returned W equals DefaultW, that value is kept. Otherwise OW ends up as
                // the last row's W. For example, rows "1","2" with DefaultW "1" give "1", and with
                // DefaultW "3" give "2".
                if (TempW.Length != 0)
                {
                    for (int TempIter = 0; TempW.Length > TempIter; TempIter++)
                    {
                        OW = TempW[TempIter];
                        if (DefaultW == OW)
                        {
                            break;
                        }
                    }

                }

                TempW = new string[0];
                // Unlike the patronymic lookup, the first name is matched exactly: it is not
                // upper-cased or trimmed, so a case or spacing difference finds no row.
                Query = "SELECT W FROM IM WHERE IM =\"" + IM.Replace("\"", "\"\"") + "\"";
                NSClassDataBase.SQLite.GET.GetDataFromTable(Query, "Names", ref TempW);
                string IW = "";
                // Same selection rule as for OW: DefaultW wins when present among the rows,
                // otherwise the last row's W is used.
                if (TempW.Length != 0)
                {
                    for (int TempIter = 0; TempW.Length > TempIter; TempIter++)
                    {
                        IW = TempW[TempIter];
                        if (DefaultW == IW)
                        {
                            break;
                        }
                    }

                }
                //если пол исходя из имени и исходя из Отчества одинаковы, то выдадим этот пол
                string W = "";
                // Agreement gives that value. IW = OW = "" gives "". Values that differ and are
                // both non-empty give "".
                if (IW == OW & IW != "") W = IW;
                if (IW == OW & IW == "") W = "";
                // This sets "" for every disagreement. The next two lines then override it when
                // only one side is empty. For example, IW "" and OW "1" give "1".
                if (IW != OW) W = "";
                if (IW != OW & IW == "") W = OW;
                if (IW != OW & OW == "") W = IW;
                return W;
            }//el

            //---------
            public static string GetDataSMO(string CurField, string CurOGRN, string CurOKATO)
            {

                // Without an OGRN there is nothing to look up, so "" is returned before any query.
                if (CurOGRN == "")
                {
                    return "";
                }
                else
                {
                    if (CurOKATO == "")
                    {
                        // An empty CurOKATO is replaced by the fixed code "94000". The F002 list
                        // query in ListSQLQuery uses the same code.
                        CurOKATO = "94000";
                    }

                    // Guards the Substring(5, 1) below. An OGRN shorter than six characters
                    // returns "" without a query.
                    if (CurOGRN.Length < 6) return "";
                    // A "(" in the sixth position marks a wrapped form. The first six characters
                    // are dropped and every ")" is removed. For example, "12345(678)" becomes
                    // "678".
                    if (CurOGRN.Substring(5, 1) == "(")
                    {
                        CurOGRN = CurOGRN.Remove(0, 6);
                        CurOGRN = CurOGRN.Replace(")", "");
                    }

                    // CurField goes into the SELECT list as given, so it can be a column or an
                    // expression. Only the first column of the last row comes back. OGRN and OKATO
                    // are bound as parameters.
                    string Query = "SELECT " + CurField + " FROM F002 Where OGRN = @OGRN" +
                                   " and TF_OKATO = CAST(@OKATO AS NUMERIC)";
                    try
                    {
                        string Records = "";
                        NSClassDataBase.SQLite.GET.GetDataFromTable(Query, "Dictionary", ref Records,
                            new SQLiteParameter("@OGRN", CurOGRN.Trim()),
                            new SQLiteParameter("@OKATO", CurOKATO.Trim()));
                        // When nothing matches and characters 3–5 of the code are not "000", the
                        // lookup is retried with the first two characters plus "000". For example,
                        // "45123" retries as "45000". The retried code ends in "000", so the
                        // recursion stops after one step. A code shorter than five characters
                        // throws into the catch.
                        if (CurOKATO.Substring(2, 3) != "000" & Records == "")
                        {
                            return GetDataSMO(CurField, CurOGRN, CurOKATO.Substring(0, 2) + "000");
                        }
                        return Records;
                    }
                    catch (Exception ex)
                    {
                        NSDialog.FDialog ShowDialogError = new NSDialog.FDialog();
                        ShowDialogError.DlgIcon.ImageLocation = Application.StartupPath + "\\Image\\IconsDialog\\Error.png";
                        ShowDialogError.Message.AppendText("Не удалось получить данные по СМО из локального справочника. Возможно справочник повреждён или устарел. Сообщите администратору о проблеме.");
                        ShowDialogError.UserAnswer.Items.Add("- ОК");
                        ShowDialogError.UserAnswer.Items.Add("- Показать расширенную ошибку.");
                        ShowDialogError.UserAnswer.Items.Add("- Показать запрос.");
                        ShowDialogError.ShowDialog();
                        // Index 1 opens a dialog with the full exception. After that branch,
                        // ShowDialogError points to the new one-item dialog, so the next check
                        // reads that dialog's selection.
                        if (ShowDialogError.UserAnswer.SelectedIndex == 1)
                        {
                            ShowDialogError = new NSDialog.FDialog();
                            ShowDialogError.DlgIcon.ImageLocation = Application.StartupPath + "\\Image\\IconsDialog\\Error.png";
                            ShowDialogError.Message.AppendText(ex.ToString());
                            ShowDialogError.UserAnswer.Items.Add("- ОК.");
                            ShowDialogError.ShowDialog();

                        }
                        // Index 2, "show query", displays the SQL text with its parameter names,
                        // not the bound values.
                        if (ShowDialogError.UserAnswer.SelectedIndex == 2)
                        {
                            ShowDialogError = new NSDialog.FDialog();
                            ShowDialogError.DlgIcon.ImageLocation = Application.StartupPath + "\\Image\\IconsDialog\\Error.png";
                            ShowDialogError.Message.AppendText(Query);
                            ShowDialogError.UserAnswer.Items.Add("- ОК.");
                            ShowDialogError.ShowDialog();

                        }
                        return "";
                    }
                }
            }//el

            //---- запрос для получения списка по имени справочника
            public static string ListSQLQuery(
                                       string TableName

                )// el
            {
                //возвращает запрос в базу для получения списка по TableName
                string Query = "";
                // Each known list name maps to one fixed query. Names are compared exactly and
                // with case, except the "PODRMO," and "UOGTHEMES," prefixes. An unknown name
                // leaves Query as "".
                if (TableName == "MOandPodrMO1") Query = "SELECT MO.MCOD, IDPODR,NAM_MOK || ': ' || NAMEPODR || ' (' || TypePodrMOName  || ')' as Name from F003 MO, F003_PODR P,TypePodrMO T where MO.MCOD= P.MCOD and T.TypePodrMOID = P.TypePODRID";
                if (TableName == "TypePodrMO") Query = "SELECT TypePodrMOID,TypePodrMOName FROM TypePodrMO order by TypePodrMOName";

                // The UserExperts query returns UserLevelID as its fourth column. GetLists relies
                // on that position to look up the level name.
                if (TableName == "UserExperts") Query = "SELECT UserID,FIO,PRZDefault,UserLevelID FROM Users Where Enabled=1 and UserLevelID in (3,4,5) order by UserLevelID desc, FIO";
                if (TableName == "Users") Query = "SELECT UserID,FIO,PRZDefault FROM Users order by FIO,PRZDefault";

                if (TableName == "StatusENP") Query = "SELECT StatusID,StatusName  FROM StatusENP order by Priority";

                if (TableName == "UOGHows") Query = "SELECT UOGHowID,Text,FR_CODE,IsWritten FROM UOGHows order by UOGHowID";
                if (TableName == "UOGSFN") Query = "SELECT UOGSFNID, Text FROM UOGSFNID order by Text";
                // Names of the form "PODRMO,<code>" (prefix case ignored) carry the MO code after
                // the comma. Because the prefix must contain the comma, Split gives at least two
                // parts. For example, "PodrMO,123" ends the query with "MCOD= 123".
                if (TableName.ToUpper().IndexOf("PODRMO,") == 0)
                {
                    string[] TempRecord = TableName.Split(',');
                    if (TempRecord[1] == "")
                    {
                        // An empty code becomes -1, so the SQL ends with a number instead of a
                        // bare "MCOD= ".
                        TempRecord[1] = "-1";
                    }
                    Query = "SELECT IDPODR, NAMEPODR || ' (' || TypePodrMOName  || ')' as Name from F003_PODR P,TypePodrMO T where T.TypePodrMOID = P.TypePODRID and isEnabled=1 and MCOD= " + TempRecord[1];
                }

                // "UOGTHEMES,<type>" works the same way, but the part after the comma goes into
                // the SQL as given, with no substitute for an empty value.
                if (TableName.ToUpper().IndexOf("UOGTHEMES,") == 0)
                {
                    string[] TempRecord = TableName.Split(',');
                    Query = "SELECT UOGThemeID, Text,FR_CODE,NeedNote FROM UOGThemes where isdelete=0 and UOGType = " + TempRecord[1] + " order by Text";
                }
                if (TableName == "UOGTypes") Query = "SELECT UOGTypeID, Text,FR_CODE FROM UOGTypes order by Text";
                if (TableName == "Res_Obr") Query = "SELECT ID, Text FROM Res_Obr order by ID";
                if (TableName == "TK39") Query = "SELECT CODE, NAME_SHORT FROM TK39 order by CODE";
                if (TableName == "RegExpert") Query = "SELECT N_EXPERT, FAM ,IM ,OT,SPEC_NAMES FROM RegExpert order by FAM ,IM ,OT ";
                if (TableName == "LPU") Query = "SELECT MCOD, NAM_MOK FROM F003 where MP <> '' order by MCOD";
                if (TableName == "F002") Query = "SELECT OGRN , NAM_SMOK  FROM F002 where TF_OKATO=94000 order by NAM_SMOK";
                if (TableName == "StatusUOG") Query = "SELECT UOGStatusID,  StatusName FROM StatusUOG where enabled=1 order by UOGStatusID";
                if (TableName == "IRPOtvs") Query = "SELECT IRPOtvID,  IRPOtvName FROM IRPOtvs order by IRPOtvID";
                if (TableName == "IRPResults") Query = "SELECT IRPResultID,  IRPResultName FROM IRPResults order by IRPResultID";
                if (TableName == "IRPStatus") Query = "SELECT IRPStatusID,  IRPStatusName  FROM IRPStatus where enabled=1 order by IRPStatusID";
                if (TableName == "IRPThemes") Query = "SELECT IRPThemeID,  IRPThemeName, Priority FROM IRPThemes    order by Priority";
                if (TableName == "IncidentPriority") Query = "SELECT PriorityID,PriorityName FROM IncidentPriority order by PriorityID";
                if (TableName == "TypeIncident") Query = "SELECT TypeIncidentID,TypeIncidentName FROM TypeIncident order by TypeIncidentID";
                if (TableName == "IRPWays") Query = "SELECT IRPWayID,  IRPWayName FROM IRPWays order by IRPWayID";
                if (TableName == "IRPZHD") Query = "SELECT IRPZHDID,  IRPZHDName,Priority FROM IRPZHD order by Priority";
                if (TableName == "Docs") Query = "SELECT Doctype,  DocName FROM Docs Where VDOC=1 and IsEnabled=1 order by Pr";
                // Builds display text "<name> (<address>)" in column F. GetLists then puts the PRZ
                // code in front of it.
                if (TableName == "Filials") Query = "SELECT PRZ,  FilialName || \" (\" ||Address ||\")\" as F FROM Filials Where Enabled=1 order by PRZ";
                if (TableName == "UserInterface") Query = "SELECT UserInterFaceID,  UserInterFaceName FROM UserInterFace order by UserInterFaceName";
                if (TableName == "Departaments") Query = "SELECT DepartamentID,  DepartamentName FROM Departaments  order by DepartamentName";
                if (TableName == "Contracts") Query = "SELECT ContractID,  ContractNameSmall FROM Contracts order by ContractNameSmall";
                if (TableName == "ReasonSendPostCard") Query = "SELECT ReasonID, ReasonText FROM ReasonSendPostCard order by ReasonID";
                if (TableName == "StatusPostCard") Query = "SELECT StatusID, StatusName FROM StatusPostCard order by StatusID";
                if (TableName == "AttachmentBlankName") Query = "SELECT ID,Text FROM AttachmentBlankName order by Text";
                // Returns "" for names not listed. GetDataFromTable then runs ";" on its own.
                return Query;
            }//el


            //--- Выбирает запись и заполняет список
            public static bool GetLists(string DataBase, string TableName, ref string[] ID, ref string[] Name, ref ComboBox cbComboBox, bool FirstEmty)
            {
                // Any exception, such as a query with fewer columns than this method reads,
                // returns false. The combo box may already be partly filled by then.
                try
                {
                    string[] TempFieldName = new string[0];
                    string[] TempColType = new string[0];
                    string[] TempRecords = new string[0];
                    string Query = ListSQLQuery(TableName);
                    // Rows come back as "|"-joined strings plus column names. Their order is the
                    // column order of the ListSQLQuery text. The boolean result is not checked, so
                    // a failed query leaves an empty list and this method still returns true.
                    NSClassDataBase.SQLite.GET.GetDataFromTable(Query, DataBase, ref TempFieldName, ref TempColType, ref TempRecords);
                    int TempIter = 0;
                    // With FirstEmty, index 0 of ID and Name stays null and the combo box gets a
                    // blank first item, so combo index i still lines up with ID[i]. For example,
                    // two rows give ID length 3 and the items "", r1, r2.
                    if (FirstEmty) TempIter += 1;
                    cbComboBox.Items.Clear();
                    if (FirstEmty) cbComboBox.Items.Add("");
                    Array.Resize(ref ID, TempIter);
                    Array.Resize(ref Name, TempIter);
                    if (TempRecords.Length != 0)
                    {
                        for (int TempIter2 = 0; TempIter2 < TempRecords.Length; TempIter2++)
                        {
                            // The arrays grow by one per row so they always match the combo item
                            // count.
                            Array.Resize(ref ID, TempIter + 1);
                            Array.Resize(ref Name, TempIter + 1);
                            bool Continue = false;
                            // Filials shows "<PRZ>: <name (address)>", and Name keeps that whole
                            // display string.
                            if (TableName == "Filials")
                            {
                                ID[TempIter] = NSClassDataBase.SQLite.GET.GetRecordFromField(TempFieldName, TempRecords[TempIter2], TempFieldName[0]);
                                Name[TempIter] = ID[TempIter] + ": " + NSClassDataBase.SQLite.GET.GetRecordFromField(TempFieldName, TempRecords[TempIter2], TempFieldName[1]);
                                cbComboBox.Items.Add(Name[TempIter]);
                                Continue = true;
                            }
                            // Users keeps the bare FIO in Name, but the combo shows "FIO
                            // (PRZDefault)", so Name and the visible text differ for this list.
                            if (TableName == "Users")
                            {
                                ID[TempIter] = NSClassDataBase.SQLite.GET.GetRecordFromField(TempFieldName, TempRecords[TempIter2], "UserID");
                                Name[TempIter] = NSClassDataBase.SQLite.GET.GetRecordFromField(TempFieldName, TempRecords[TempIter2], "FIO");
                                cbComboBox.Items.Add(Name[TempIter] + " (" + NSClassDataBase.SQLite.GET.GetRecordFromField(TempFieldName, TempRecords[TempIter2], "PRZDefault") + ")");
                                Continue = true;
                            }
                            // LPU shows "MCOD: NAM_MOK", while Name holds only NAM_MOK.
                            if (TableName == "LPU")
                            {
                                ID[TempIter] = NSClassDataBase.SQLite.GET.GetRecordFromField(TempFieldName, TempRecords[TempIter2], "MCOD");
                                Name[TempIter] = NSClassDataBase.SQLite.GET.GetRecordFromField(TempFieldName, TempRecords[TempIter2], "NAM_MOK");
                                cbComboBox.Items.Add(ID[TempIter] + ": " + Name[TempIter]);
                                Continue = true;
                            }
                            // RegExpert joins FAM, IM and OT with spaces and trims the result.
                            // Missing parts leave no outer spaces, but an empty middle name leaves
                            // a double space. SPEC_NAMES is then added in parentheses.
                            if (TableName == "RegExpert")
                            {
                                ID[TempIter] = NSClassDataBase.SQLite.GET.GetRecordFromField(TempFieldName, TempRecords[TempIter2], "N_EXPERT");
                                Name[TempIter] = NSClassDataBase.SQLite.GET.GetRecordFromField(TempFieldName, TempRecords[TempIter2], "FAM")
                                     + " " + NSClassDataBase.SQLite.GET.GetRecordFromField(TempFieldName, TempRecords[TempIter2], "IM")
                                     + " " + NSClassDataBase.SQLite.GET.GetRecordFromField(TempFieldName, TempRecords[TempIter2], "OT");
                                Name[TempIter] = Name[TempIter].Trim() + " (" + NSClassDataBase.SQLite.GET.GetRecordFromField(TempFieldName, TempRecords[TempIter2], "SPEC_NAMES") + ")";
                                cbComboBox.Items.Add(Name[TempIter]);
                                Continue = true;
                            }

                            // Each expert's UserLevelID (fourth column) is looked up in the
                            // "Logins" base's UserLevels table, one query per row, and the level
                            // name is shown before the name.
                            if (TableName == "UserExperts")
                            {
                                ID[TempIter] = NSClassDataBase.SQLite.GET.GetRecordFromField(TempFieldName, TempRecords[TempIter2], TempFieldName[0]);
                                Name[TempIter] = NSClassDataBase.SQLite.GET.GetRecordFromField(TempFieldName, TempRecords[TempIter2], TempFieldName[1]);
                                Name[TempIter] = Name[TempIter].Trim();
                                cbComboBox.Items.Add(NSClassDataBase.SQLite.GET.GetInfoByID("Logins", "UserLevels", "UserLevelName", "UserLevelID", NSClassDataBase.SQLite.GET.GetRecordFromField(TempFieldName, TempRecords[TempIter2], TempFieldName[3])) + " " + Name[TempIter]);
                                Continue = true;
                            }
                            // Every other list uses its first column as the ID and its second as
                            // the visible text.
                            if (!Continue)
                            {
                                ID[TempIter] = NSClassDataBase.SQLite.GET.GetRecordFromField(TempFieldName, TempRecords[TempIter2], TempFieldName[0]);
                                Name[TempIter] = NSClassDataBase.SQLite.GET.GetRecordFromField(TempFieldName, TempRecords[TempIter2], TempFieldName[1]);
                                cbComboBox.Items.Add(NSClassDataBase.SQLite.GET.GetRecordFromField(TempFieldName, TempRecords[TempIter2], TempFieldName[1]));
                            }
                            TempIter += 1;

                        }

                    }

                    // True also covers a query that failed inside GetDataFromTable. In that case
                    // the combo holds at most the blank first item.
                    return true;
                }
                catch
                {
                    return false;
                }

            }// el

            //--- Выбирает запись и заполняет список
            public static bool GetLists(string DataBase, string TableName, ref string[] ID, ref string[] COL1, ref string[] COL2, ref ComboBox cbComboBox, bool FirstEmty)
            {
                try
                {
                    string[] TempFieldName = new string[0];
                    string[] TempColType = new string[0];
                    string[] TempRecords = new string[0];
                    string Query = ListSQLQuery(TableName);
                    // Same flow as the two-array overload, but the query must return at least
                    // three columns. A shorter result throws on TempFieldName[2] and returns
                    // false.
                    NSClassDataBase.SQLite.GET.GetDataFromTable(Query, DataBase, ref TempFieldName, ref TempColType, ref TempRecords);
                    int TempIter = 0;
                    // FirstEmty reserves slot 0 in ID, COL1 and COL2 and adds a blank combo item,
                    // so the indexes stay aligned.
                    if (FirstEmty) TempIter += 1;
                    cbComboBox.Items.Clear();
                    if (FirstEmty) cbComboBox.Items.Add("");
                    Array.Resize(ref ID, TempIter);
                    Array.Resize(ref COL1, TempIter);
                    Array.Resize(ref COL2, TempIter);
                    if (TempRecords.Length != 0)
                    {
                        for (int TempIter2 = 0; TempIter2 < TempRecords.Length; TempIter2++)
                        {
                            Array.Resize(ref ID, TempIter + 1);
                            Array.Resize(ref COL1, TempIter + 1);
                            Array.Resize(ref COL2, TempIter + 1);
                            bool Continue = false;
                            if (!Continue)
                            {
                                // The columns are read in order: ID first, then COL1 and COL2.
                                // Only COL1 is shown in the combo box.
                                ID[TempIter] = NSClassDataBase.SQLite.GET.GetRecordFromField(TempFieldName, TempRecords[TempIter2], TempFieldName[0]);
                                COL1[TempIter] = NSClassDataBase.SQLite.GET.GetRecordFromField(TempFieldName, TempRecords[TempIter2], TempFieldName[1]);
                                COL2[TempIter] = NSClassDataBase.SQLite.GET.GetRecordFromField(TempFieldName, TempRecords[TempIter2], TempFieldName[2]);
                                cbComboBox.Items.Add(COL1[TempIter]);
                            }
                            TempIter += 1;

                        }

                    }

                    return true;
                }
                catch
                {
                    return false;
                }

            }// el

            //--- Выбирает запись и заполняет список
            public static bool GetLists(string DataBase, string TableName, ref string[] ID, ref string[] COL1, ref string[] COL2, ref string[] COL3, ref ComboBox cbComboBox, bool FirstEmty)
            {
                try
                {
                    string[] TempFieldName = new string[0];
                    string[] TempColType = new string[0];
                    string[] TempRecords = new string[0];
                    string Query = ListSQLQuery(TableName);
                    // Needs at least four result columns, such as UOGHows or the UOGTHEMES query.
                    // With fewer, TempFieldName[3] throws and the method returns false.
                    NSClassDataBase.SQLite.GET.GetDataFromTable(Query, DataBase, ref TempFieldName, ref TempColType, ref TempRecords);
                    int TempIter = 0;
                    // Slot 0 of all four arrays is left null when FirstEmty is set, which matches
                    // the blank combo item.
                    if (FirstEmty) TempIter += 1;
                    cbComboBox.Items.Clear();
                    if (FirstEmty) cbComboBox.Items.Add("");
                    Array.Resize(ref ID, TempIter);
                    Array.Resize(ref COL1, TempIter);
                    Array.Resize(ref COL2, TempIter);
                    Array.Resize(ref COL3, TempIter);
                    if (TempRecords.Length != 0)
                    {
                        for (int TempIter2 = 0; TempIter2 < TempRecords.Length; TempIter2++)
                        {
                            Array.Resize(ref ID, TempIter + 1);
                            Array.Resize(ref COL1, TempIter + 1);
                            Array.Resize(ref COL2, TempIter + 1);
                            Array.Resize(ref COL3, TempIter + 1);
                            bool Continue = false;
                            if (!Continue)
                            {
                                // The first four columns fill ID, COL1, COL2 and COL3 in order,
                                // and only COL1 is displayed.
                                ID[TempIter] = NSClassDataBase.SQLite.GET.GetRecordFromField(TempFieldName, TempRecords[TempIter2], TempFieldName[0]);
                                COL1[TempIter] = NSClassDataBase.SQLite.GET.GetRecordFromField(TempFieldName, TempRecords[TempIter2], TempFieldName[1]);
                                COL2[TempIter] = NSClassDataBase.SQLite.GET.GetRecordFromField(TempFieldName, TempRecords[TempIter2], TempFieldName[2]);
                                COL3[TempIter] = NSClassDataBase.SQLite.GET.GetRecordFromField(TempFieldName, TempRecords[TempIter2], TempFieldName[3]);
                                cbComboBox.Items.Add(COL1[TempIter]);
                            }
                            TempIter += 1;

                        }

                    }

                    return true;
                }
                catch
                {
                    return false;
                }

            }// el

            //--- Выбирает запись и заполняет список
            public static bool GetLists(string DataBase, string TableName, ref string[] ID, ref string[] COL1, ref string[] COL2, ref string[] COL3, ref string[] COL4, ref ComboBox cbComboBox, bool FirstEmty)
            {
                try
                {
                    string[] TempFieldName = new string[0];
                    string[] TempColType = new string[0];
                    string[] TempRecords = new string[0];
                    string Query = ListSQLQuery(TableName);
                    // Needs at least five result columns, such as the RegExpert query. With fewer,
                    // TempFieldName[4] throws and the method returns false.
                    NSClassDataBase.SQLite.GET.GetDataFromTable(Query, DataBase, ref TempFieldName, ref TempColType, ref TempRecords);
                    int TempIter = 0;
                    // FirstEmty again reserves slot 0 in every array and a blank first combo
                    // entry.
                    if (FirstEmty) TempIter += 1;
                    cbComboBox.Items.Clear();
                    if (FirstEmty) cbComboBox.Items.Add("");
                    Array.Resize(ref ID, TempIter);
                    Array.Resize(ref COL1, TempIter);
                    Array.Resize(ref COL2, TempIter);
                    Array.Resize(ref COL3, TempIter);
                    Array.Resize(ref COL4, TempIter);
                    if (TempRecords.Length != 0)
                    {
                        for (int TempIter2 = 0; TempIter2 < TempRecords.Length; TempIter2++)
                        {
                            Array.Resize(ref ID, TempIter + 1);
                            Array.Resize(ref COL1, TempIter + 1);
                            Array.Resize(ref COL2, TempIter + 1);
                            Array.Resize(ref COL3, TempIter + 1);
                            Array.Resize(ref COL4, TempIter + 1);
                            bool Continue = false;
                            if (!Continue)
                            {
                                // The first five columns fill ID and COL1–COL4 in order, and only
                                // COL1 appears in the combo box.
                                ID[TempIter] = NSClassDataBase.SQLite.GET.GetRecordFromField(TempFieldName, TempRecords[TempIter2], TempFieldName[0]);
                                COL1[TempIter] = NSClassDataBase.SQLite.GET.GetRecordFromField(TempFieldName, TempRecords[TempIter2], TempFieldName[1]);
                                COL2[TempIter] = NSClassDataBase.SQLite.GET.GetRecordFromField(TempFieldName, TempRecords[TempIter2], TempFieldName[2]);
                                COL3[TempIter] = NSClassDataBase.SQLite.GET.GetRecordFromField(TempFieldName, TempRecords[TempIter2], TempFieldName[3]);
                                COL4[TempIter] = NSClassDataBase.SQLite.GET.GetRecordFromField(TempFieldName, TempRecords[TempIter2], TempFieldName[4]);
                                cbComboBox.Items.Add(COL1[TempIter]);
                            }
                            TempIter += 1;

                        }

                    }

                    return true;
                }
                catch
                {
                    return false;
                }

            }// el


            //---------------------- SUBJ
            public static string GetRegionNameFromFIAS(string SUBJ)
            {
                string[] TempFieldName = new string[0];
                string[] TempColType = new string[0];
                string[] TempRecords = new string[0];
                string TempRegionName = "";
                string Query = "";
                try
                {
                    // An empty or "0" code has no region and returns "" without a query.
                    if (SUBJ == "" | SUBJ == "0")
                    {
                        return "";
                    }
                    Query = "SELECT OFFNAME,SHORTNAME FROM LEVEL1 ";
                    Query += " Where OKATO = @OKATO";
                    // Only the first five characters are kept, padded with six zeros. For example,
                    // "12345678" becomes "12345000000". A code shorter than five characters
                    // throws, and the catch below reports it.
                    NSClassDataBase.SQLite.GET.GetDataFromTable(Query, "FIAS", ref TempFieldName, ref TempColType, ref TempRecords,
                        new SQLiteParameter("@OKATO", SUBJ.Substring(0, 5) + "000000"));
                    if (TempRecords.Length != 0)
                    {
                        // Only the first row is used: its full name and short type, joined by a
                        // space.
                        TempRegionName = GetRecordFromField(TempFieldName, TempRecords[0], "OFFNAME") + " " + GetRecordFromField(TempFieldName, TempRecords[0], "SHORTNAME");
                    }
                    // Returns "" when LEVEL1 has no row for the code or the query failed.
                    return TempRegionName;
                }
                catch (Exception ex)
                {
                    NSDialog.FDialog ShowDialogError = new NSDialog.FDialog();
                    ShowDialogError.DlgIcon.ImageLocation = Application.StartupPath + "\\Image\\IconsDialog\\Error.png";
                    ShowDialogError.Message.AppendText("Не удалось получить данные из локального справочника. Возможно справочник повреждён или устарел. Сообщите администратору о проблеме.");
                    ShowDialogError.UserAnswer.Items.Add("- ОК");
                    ShowDialogError.UserAnswer.Items.Add("- Показать расширенную ошибку.");
                    ShowDialogError.UserAnswer.Items.Add("- Показать запрос.");
                    ShowDialogError.ShowDialog();
                    if (ShowDialogError.UserAnswer.SelectedIndex == 1)
                    {
                        ShowDialogError = new NSDialog.FDialog();
                        ShowDialogError.DlgIcon.ImageLocation = Application.StartupPath + "\\Image\\IconsDialog\\Error.png";
                        ShowDialogError.Message.AppendText(ex.ToString());
                        ShowDialogError.UserAnswer.Items.Add("- ОК.");
                        ShowDialogError.ShowDialog();

                    }
                    // Index 2 shows the query text with the @OKATO placeholder, not the padded
                    // value.
                    if (ShowDialogError.UserAnswer.SelectedIndex == 2)
                    {
                        ShowDialogError = new NSDialog.FDialog();
                        ShowDialogError.DlgIcon.ImageLocation = Application.StartupPath + "\\Image\\IconsDialog\\Error.png";
                        ShowDialogError.Message.AppendText(Query);
                        ShowDialogError.UserAnswer.Items.Add("- ОК.");
                        ShowDialogError.ShowDialog();

                    }
                    return "";
                }
            }//el

            //---------
            public static Boolean GetTablesFromDB(string BaseName, ref string[] TableName)
            {
                // The double-quoted "table" acts as a string literal, so this lists every table
                // name in the base.
                string Query = "SELECT name FROM sqlite_master WHERE type = \"table\";";
                // TableName grows one entry per row. When the base has no tables, the caller's
                // array comes back unchanged.
                NSClassDataBase.SQLite.GET.GetDataFromTable(Query, BaseName, ref TableName);
                // Returns true whenever it returns. Query errors only show GetDataFromTable's
                // dialog.
                return true;
            }
            //---------
            public static Boolean GetSchemaTable(string BaseName, string Table, ref string[] ColName, ref string[] ColType)
            {
                try
                {
                    BaseName = Application.StartupPath + "\\db\\" + BaseName + ".db3";
                    SQLiteConnection mSQLiteConnection = new SQLiteConnection(String.Format("Data Source={0};", BaseName));
                    // table_info returns one row per column, with "name" and "type". A table that
                    // does not exist returns no rows and no error.
                    SQLiteCommand mSQLiteCommand = new SQLiteCommand(@"PRAGMA table_info(""" + Table + @""");", mSQLiteConnection);
                    mSQLiteConnection.Open();
                    SQLiteDataReader mSQLiteDataReader = mSQLiteCommand.ExecuteReader();
                    int TempCounter = 0;
                    // The arrays grow only while rows are read, so for a missing table ColName and
                    // ColType come back unchanged and the result is still true.
                    if (mSQLiteDataReader.HasRows)
                    {
                        foreach (System.Data.Common.DbDataRecord row in mSQLiteDataReader)
                        {
                            Array.Resize(ref ColName, TempCounter + 1);
                            Array.Resize(ref ColType, TempCounter + 1);
                            ColName[TempCounter] = row["name"].ToString();
                            ColType[TempCounter] = row["type"].ToString();
                            TempCounter++;

                        }

                    }
                    mSQLiteConnection.Close();
                    mSQLiteCommand.Dispose();
                    mSQLiteConnection.Dispose();

                }
                catch (Exception ex)
                {
                    NSDialog.FDialog ShowDialogError = new NSDialog.FDialog();
                    ShowDialogError.DlgIcon.ImageLocation = Application.StartupPath + "\\Image\\IconsDialog\\Error.png";
                    ShowDialogError.Message.AppendText("Произошла ошибка:" + ex.Message);
                    ShowDialogError.UserAnswer.Items.Add("- Сообщу администратору.");
                    ShowDialogError.ShowDialog();
                    return false;

                }
                return true;

            }// el

            //------------------
            public static bool GetDataFromTable(string Query, string BaseName,
                                                ref string[] ColName, ref string[] ColType, ref string[] Records)
            {
                // Passes an empty parameter array, so queries without placeholders use the private
                // overload below.
                return GetDataFromTable(Query, BaseName, ref ColName, ref ColType, ref Records, new SQLiteParameter[0]);
            }// el

            //------------------
            private static bool GetDataFromTable(string Query, string BaseName,
                                                ref string[] ColName, ref string[] ColType, ref string[] Records, params SQLiteParameter[] Parameters)
            {
                // BaseName is always treated as a short name here, and a path is built from it.
                BaseName = Application.StartupPath + "\\db\\" + BaseName + ".db3";
                SQLiteConnection mSQLiteConnection = new SQLiteConnection(string.Format("Data Source={0};", BaseName));
                // The query is trimmed and given a ";", so callers may pass text with or without
                // its own terminator.
                SQLiteCommand mSQLiteCommand = new SQLiteCommand(Query.Trim() + ";", mSQLiteConnection);
                mSQLiteCommand.Parameters.AddRange(Parameters);
                // Sets the default command timeout for commands run on this connection.
                mSQLiteConnection.DefaultTimeout = 300;
                try
                {
                    mSQLiteConnection.Open();
                    SQLiteDataReader mSQLiteDataReader = mSQLiteCommand.ExecuteReader();
                    // Column names and declared types come from the reader before any row is read,
                    // so they are filled even when the query returns no rows.
                    for (int i = 0; i < mSQLiteDataReader.FieldCount; i++)
                    {
                        Array.Resize(ref ColName, i + 1);
                        Array.Resize(ref ColType, i + 1);
                        ColName[i] = mSQLiteDataReader.GetName(i);
                        ColType[i] = mSQLiteDataReader.GetDataTypeName(i);

                    }

                    int counter = 0;
                    // Records is emptied first, so the caller never sees rows left from an earlier
                    // call.
                    Array.Resize(ref Records, counter);
                    if (mSQLiteDataReader.HasRows)
                    {
                        foreach (System.Data.Common.DbDataRecord row in mSQLiteDataReader)
                        {
                            // Each row becomes one string, with values in column order joined by
                            // "|". For example, the row (7, "abc", NULL) becomes "7|abc|", because
                            // a NULL prints as "".
                            Array.Resize(ref Records, counter + 1);

                            Records[counter] = "";
                            for (int i = 0; ColName.Length > i; i++)
                            {
                                if (i > 0) Records[counter] += "|";
                                // Values are read by column name. GetRecordFromField later finds a
                                // field by the same position in ColName.
                                Records[counter] += row[ColName[i]].ToString();

                            }

                            counter++;
                        }

                    }
                    mSQLiteConnection.Close();
                    mSQLiteCommand.Dispose();
                    mSQLiteConnection.Dispose();
                }
                catch (Exception ex)
                {
                    // On failure ColName and ColType may already be filled while Records is empty
                    // or partial. Callers that ignore the false result see that state.
                    mSQLiteCommand.Dispose();
                    mSQLiteConnection.Dispose();
                    NSDialog.FDialog ShowDialogError = new NSDialog.FDialog();
                    ShowDialogError.DlgIcon.ImageLocation = Application.StartupPath + "\\Image\\IconsDialog\\Error.png";
                    ShowDialogError.Message.AppendText("Произошла ошибка:" + ex.Message);
                    ShowDialogError.UserAnswer.Items.Add("- Сообщу администратору.");
                    ShowDialogError.ShowDialog();

                    return false;
                }
                return true;
            }// el

            //------------------
            public static bool GetDataFromTable(string Query, string DestBaseName,
                                                ref string[] ColName, ref string[] ColType, ref List<List<string>> MRecords)
            {
                // DestBaseName is always a short name. Unlike the string[] form, this overload
                // takes no parameters and sets no default command timeout.
                string BaseName = Application.StartupPath + "\\db\\" + DestBaseName + ".db3";
                SQLiteConnection mSQLiteConnection = new SQLiteConnection(string.Format("Data Source={0};", BaseName));
                SQLiteCommand mSQLiteCommand = new SQLiteCommand(Query.Trim() + ";", mSQLiteConnection);
                try
                {
                    mSQLiteConnection.Open();
                    SQLiteDataReader mSQLiteDataReader = mSQLiteCommand.ExecuteReader();
                    // Column names and types are filled from the reader even when there are no
                    // rows.
                    for (int i = 0; i < mSQLiteDataReader.FieldCount; i++)
                    {
                        Array.Resize(ref ColName, i + 1);
                        Array.Resize(ref ColType, i + 1);
                        ColName[i] = mSQLiteDataReader.GetName(i);
                        ColType[i] = mSQLiteDataReader.GetDataTypeName(i);

                    }

                    // MRecords must not be null. It is cleared so it holds only this query's rows.
                    MRecords.Clear();
                    if (mSQLiteDataReader.HasRows)
                    {
                        foreach (System.Data.Common.DbDataRecord row in mSQLiteDataReader)
                        {
                            // Each row becomes its own list with one entry per column. NULLs
                            // become "".
                            List<string> TempRecords = new List<string>();
                            for (int i = 0; ColName.Length > i; i++)
                            {
                                TempRecords.Add(row[ColName[i]].ToString());

                            }
                            MRecords.Add(TempRecords);

                        }

                    }
                    mSQLiteConnection.Close();
                    mSQLiteCommand.Dispose();
                    mSQLiteConnection.Dispose();
                }
                catch (Exception ex)
                {
                    mSQLiteCommand.Dispose();
                    mSQLiteConnection.Dispose();
                    NSDialog.FDialog ShowDialogError = new NSDialog.FDialog();
                    ShowDialogError.DlgIcon.ImageLocation = Application.StartupPath + "\\Image\\IconsDialog\\Error.png";
                    ShowDialogError.Message.AppendText("Произошла ошибка:" + ex.Message);
                    ShowDialogError.UserAnswer.Items.Add("- Сообщу администратору.");
                    ShowDialogError.ShowDialog();

                    // On failure MRecords may hold the rows read so far.
                    return false;
                }
                return true;
            }//el

            //----получение записей из одной таблицы таблице
            public static bool GetDataFromTable(string Query, string BaseName, string Table,
                                               ref string[] ColName, ref string[] ColType, ref string[] Records)
            {
                BaseName = Application.StartupPath + "\\db\\" + BaseName + ".db3";
                SQLiteConnection mSQLiteConnection = new SQLiteConnection(string.Format("Data Source={0};", BaseName));
                // The column list comes from the schema of Table, not from Query. Record fields
                // therefore follow the table's column order.
                SQLiteCommand mSQLiteCommand = new SQLiteCommand(@"PRAGMA table_info('" + Table + @"');", mSQLiteConnection);
                mSQLiteConnection.DefaultTimeout = 300;
                try
                {
                    mSQLiteConnection.Open();
                    SQLiteDataReader mSQLiteDataReader = mSQLiteCommand.ExecuteReader();
                    // The arrays are first set to length 1. If the table does not exist, no rows
                    // follow, and ColName keeps that one entry.
                    Array.Resize(ref ColName, 1);
                    Array.Resize(ref ColType, 1);
                    int TempCounter = 0;
                    if (mSQLiteDataReader.HasRows)
                    {
                        foreach (System.Data.Common.DbDataRecord row in mSQLiteDataReader)
                        {
                            Array.Resize(ref ColName, TempCounter + 1);
                            Array.Resize(ref ColType, TempCounter + 1);
                            ColName[TempCounter] = row["name"].ToString();
                            ColType[TempCounter] = row["type"].ToString();
                            TempCounter++;

                        }

                    }
                    // The schema reader and the data reader use the same connection, reopened
                    // between them.
                    mSQLiteConnection.Close();
                    // Unlike the other overloads, this query text is not trimmed before the ";" is
                    // added.
                    mSQLiteCommand = new SQLiteCommand(Query + ";", mSQLiteConnection);
                    mSQLiteConnection.Open();

                    mSQLiteDataReader = mSQLiteCommand.ExecuteReader();

                    int counter = 0;
                    Array.Resize(ref Records, counter);
                    if (mSQLiteDataReader.HasRows)
                    {
                        foreach (System.Data.Common.DbDataRecord row in mSQLiteDataReader)
                        {
                            Array.Resize(ref Records, counter + 1);

                            Records[counter] = "";
                            for (int i = 0; ColName.Length > i; i++)
                            {
                                if (i > 0) Records[counter] += "|";
                                // Every table column must appear by name in the query result. A
                                // query that leaves one out throws here and returns false.
                                Records[counter] += row[ColName[i]].ToString();

                            }

                            counter++;
                        }

                    }
                    mSQLiteConnection.Close();
                    mSQLiteCommand.Dispose();
                    mSQLiteConnection.Dispose();
                }
                catch (Exception ex)
                {
                    mSQLiteCommand.Dispose();
                    mSQLiteConnection.Dispose();
                    NSDialog.FDialog ShowDialogError = new NSDialog.FDialog();
                    ShowDialogError.DlgIcon.ImageLocation = Application.StartupPath + "\\Image\\IconsDialog\\Error.png";
                    ShowDialogError.Message.AppendText("При выполнении запроса произошла ошибка. ");
                    ShowDialogError.UserAnswer.Items.Add("- Сообщу администратору.");
                    ShowDialogError.UserAnswer.Items.Add("- Показать расширенную ошибку.");
                    ShowDialogError.ShowDialog();
                    if (ShowDialogError.UserAnswer.SelectedIndex == 1)
                    {
                        ShowDialogError = new NSDialog.FDialog();
                        ShowDialogError.DlgIcon.ImageLocation = Application.StartupPath + "\\Image\\IconsDialog\\Error.png";
                        ShowDialogError.Message.AppendText(ex.ToString());
                        ShowDialogError.UserAnswer.Items.Add("- ОК.");
                        ShowDialogError.ShowDialog();

                    }

                    return false;
                }
                return true;

            }// el

            //----
            public static string GetRecordFromField(string[] ColName, string[] ColRecords, string FieldName)
            {
                // Only the first row is used, so callers must pass at least one element. A single
                // null element means "no data" and returns "".
                if (ColRecords.Length == 1)
                {
                    if (ColRecords[0] == null) return "";
                }
                string[] Records = ColRecords[0].Split('|');
                // Field names are compared after trimming and upper-casing, so "okato " matches a
                // column named "OKATO".
                for (int i = 0; ColName.Length > i; i++)
                {
                    if (ColName[i].ToUpper().Trim() == FieldName.ToUpper().Trim())
                    {
                        // Returns the split part at the same position as the column name. This
                        // relies on ColName and the record coming from the same query.
                        return Records[i];
                    }
                }
                // An unknown field name shows a warning dialog and returns "". The string overload
                // below returns "" without a dialog.
                NSDialog.FDialog ShowDialogError = new NSDialog.FDialog();
                ShowDialogError.DlgIcon.ImageLocation = Application.StartupPath + "\\Image\\IconsDialog\\Warning.png";
                ShowDialogError.Message.AppendText("При парсировании записи из базы не найдено требуемое поле " + FieldName + ". ");
                ShowDialogError.UserAnswer.Items.Add("- Сообщу администратору.");
                ShowDialogError.ShowDialog();
                return "";

            }//el

            //----
            public static string GetRecordFromField(string[] ColName, string ColRecord, string FieldName)
            {
                // A null record, such as slot 0 left empty by FirstEmty in GetLists, returns ""
                // without splitting.
                if (ColRecord == null) return "";
                string[] Records = ColRecord.Split('|');

                for (int i = 0; ColName.Length > i; i++)
                {
                    if (ColName[i].ToUpper().Trim() == FieldName.ToUpper().Trim())
                    {
                        return Records[i];
                    }
                }
                // An unknown field returns "" silently.
                return "";
            }// el

            //------------------

            //------------------
            public static bool GetDataFromTable(string Query, string BaseName,
                                                ref string[] Records)
            {
                // Only the first column of each row is kept. Records is not cleared first, so with
                // no rows the caller's array comes back unchanged.
                BaseName = Application.StartupPath + "\\db\\" + BaseName + ".db3";
                SQLiteConnection mSQLiteConnection = new SQLiteConnection(string.Format("Data Source={0};", BaseName));
                SQLiteCommand mSQLiteCommand = new SQLiteCommand(Query + ";", mSQLiteConnection);
                try
                {
                    mSQLiteConnection.Open();
                    SQLiteDataReader mSQLiteDataReader = mSQLiteCommand.ExecuteReader();


                    int counter = 0;
                    if (mSQLiteDataReader.HasRows)
                    {
                        foreach (System.Data.Common.DbDataRecord row in mSQLiteDataReader)
                        {
                            // Each resize keeps earlier entries and adds one slot, so after n rows
                            // Records has exactly n entries.
                            Array.Resize(ref Records, counter + 1);

                            Records[counter] = "";
                            Records[counter] += row[0].ToString();

                            counter++;
                        }

                    }
                    mSQLiteConnection.Close();
                    mSQLiteCommand.Dispose();
                    mSQLiteConnection.Dispose();
                    return true;
                }
                catch (Exception ex)
                {
                    NSDialog.FDialog ShowDialogError = new NSDialog.FDialog();
                    ShowDialogError.DlgIcon.ImageLocation = Application.StartupPath + "\\Image\\IconsDialog\\Error.png";
                    ShowDialogError.Message.AppendText("При выполнении запроса произошла ошибка. ");
                    ShowDialogError.UserAnswer.Items.Add("- Сообщу администратору.");
                    ShowDialogError.UserAnswer.Items.Add("- Показать расширенную ошибку.");
                    ShowDialogError.ShowDialog();
                    if (ShowDialogError.UserAnswer.SelectedIndex == 1)
                    {
                        ShowDialogError = new NSDialog.FDialog();
                        ShowDialogError.DlgIcon.ImageLocation = Application.StartupPath + "\\Image\\IconsDialog\\Error.png";
                        ShowDialogError.Message.AppendText(ex.ToString());
                        ShowDialogError.UserAnswer.Items.Add("- ОК.");
                        ShowDialogError.ShowDialog();
                    }
                    mSQLiteCommand.Dispose();
                    mSQLiteConnection.Dispose();
                    return false;
                }
            }//el

            //--------
            public static bool GetDataFromTable(string Query, string BaseName,
                                                  ref string Record)
            {
                // Public entry point without parameters. The private overload below also accepts
                // bound SQLiteParameters from the lookup helpers in this class.
                return GetDataFromTable(Query, BaseName, ref Record, new SQLiteParameter[0]);
            }//el

            //--------
            private static bool GetDataFromTable(string Query, string BaseName,
                                                  ref string Record, params SQLiteParameter[] Parameters)
            {
                // Only this overload accepts a full path: a name containing a backslash is used as
                // is, and any other name is expanded to the .db3 path.
                if (BaseName.IndexOf("\\") < 0) BaseName = Application.StartupPath + "\\db\\" + BaseName + ".db3";
                SQLiteConnection mSQLiteConnection = new SQLiteConnection(string.Format("Data Source={0};", BaseName));
                SQLiteCommand mSQLiteCommand = new SQLiteCommand(Query + ";", mSQLiteConnection);
                mSQLiteCommand.Parameters.AddRange(Parameters);
                mSQLiteConnection.DefaultTimeout = 300;
                try
                {
                    // Cleared before opening, so a failed query leaves Record as "" and not the
                    // caller's earlier value.
                    Record = "";

                    mSQLiteConnection.Open();
                    SQLiteDataReader mSQLiteDataReader = mSQLiteCommand.ExecuteReader();

                    if (mSQLiteDataReader.HasRows)
                    {
                        // When several rows match, the last row read wins. Callers that need one
                        // row use "limit 1" or an aggregate such as count(*).
                        foreach (System.Data.Common.DbDataRecord row in mSQLiteDataReader)
                        {
                            // Only column 0 is read. A NULL becomes "".
                            Record = row[0].ToString();

                        }

                    }
                    mSQLiteConnection.Close();
                    mSQLiteCommand.Dispose();
                    mSQLiteConnection.Dispose();
                    return true;
                }
                catch (Exception ex)
                {
                    mSQLiteCommand.Dispose();
                    mSQLiteConnection.Dispose();
                    NSDialog.FDialog ShowDialogError = new NSDialog.FDialog();
                    ShowDialogError.DlgIcon.ImageLocation = Application.StartupPath + "\\Image\\IconsDialog\\Error.png";
                    ShowDialogError.Message.AppendText("При выполнении запроса произошла ошибка: " + ex.Message);
                    ShowDialogError.UserAnswer.Items.Add("- Сообщу администратору.");
                    ShowDialogError.UserAnswer.Items.Add("- Показать расширенную ошибку.");
                    ShowDialogError.ShowDialog();
                    if (ShowDialogError.UserAnswer.SelectedIndex == 1)
                    {
                        ShowDialogError = new NSDialog.FDialog();
                        ShowDialogError.DlgIcon.ImageLocation = Application.StartupPath + "\\Image\\IconsDialog\\Error.png";
                        ShowDialogError.Message.AppendText(ex.ToString());
                        ShowDialogError.UserAnswer.Items.Add("- ОК.");
                        ShowDialogError.ShowDialog();

                    }
                    return false;
                }

            }//el
            //---------
            public static bool GetStatusTempSVFromDictionary(string NPOLIC, ref string DBEG, ref string StatusID, ref string PRZ)
            {
                try
                {
                    //0 - нет данных
                    //1 - временное свидетельство, подлежит замене
                    //2 - окончательное свидетельство

                    string Query = " Select * from TempSVtoPRZ Where NPOLIC = CAST(@NPOLIC AS NUMERIC) order by CounterUpdate desc limit 1";
                    // Uses the private overload so NPOLIC can be bound as a parameter. The CAST
                    // makes text input compare numerically.
                    string[] TempFieldName = new string[0];
                    string[] TempColType = new string[0];
                    string[] TempRecords = new string[0];
                    NSClassDataBase.SQLite.GET.GetDataFromTable(Query, "Polis", ref TempFieldName, ref TempColType, ref TempRecords,
                        new SQLiteParameter("@NPOLIC", NPOLIC));
                    // With "limit 1" the loop runs at most once. When no row is found, DBEG,
                    // StatusID and PRZ keep the caller's values.
                    if (TempRecords.Length != 0)
                    {
                        for (int TempIter = 0; TempIter < TempRecords.Length; TempIter++)
                        {
                            StatusID = NSClassDataBase.SQLite.GET.GetRecordFromField(TempFieldName, TempRecords[TempIter], "StatusID");
                            // The stored DBEG is converted through
                            // NSClassText.Date.ConvertUnixTime and returned in its ToString form.
                            DBEG = NSClassText.Date.ConvertUnixTime(NSClassDataBase.SQLite.GET.GetRecordFromField(TempFieldName, TempRecords[TempIter], "DBEG"), true).ToString();
                            PRZ = NSClassDataBase.SQLite.GET.GetRecordFromField(TempFieldName, TempRecords[TempIter], "PRZ");
                        }

                    }

                }
                catch (Exception ex)
                {
                    NSDialog.FDialog ShowDialogError = new NSDialog.FDialog();
                    ShowDialogError.DlgIcon.ImageLocation = Application.StartupPath + "\\Image\\IconsDialog\\Error.png";
                    ShowDialogError.Message.AppendText("Не удалось получить информацию из справочника временных свидетельств. Пожалуйста, сообщите администраторам о проблеме. ");
                    ShowDialogError.UserAnswer.Items.Add("- Сообщу администратору.");
                    ShowDialogError.UserAnswer.Items.Add("- Показать расширенную ошибку.");
                    ShowDialogError.ShowDialog();
                    if (ShowDialogError.UserAnswer.SelectedIndex == 1)
                    {
                        ShowDialogError = new NSDialog.FDialog();
                        ShowDialogError.DlgIcon.ImageLocation = Application.StartupPath + "\\Image\\IconsDialog\\Error.png";
                        ShowDialogError.Message.AppendText(ex.ToString());
                        ShowDialogError.UserAnswer.Items.Add("- ОК.");
                        ShowDialogError.ShowDialog();

                    }
                    // Returns false only for exceptions outside GetDataFromTable's own handler. A
                    // failed query or a missing record still returns true.
                    return false;
                }
                return true;
            }//el  
            //--------
            public static string GetInfoByID(string CurFileBase, string CurTable, string CurField, string CurFieldID, string CurID)
            {
                string Query = "";
                try
                {
                    // An empty CurID or the text "None" means no ID and returns "" without a
                    // query.
                    if (CurID == "" | CurID == "None")
                    {
                        return "";
                    }
                    // Field and table names go into the SQL as given, so CurField can be an
                    // expression such as "count (*) as C".
                    Query = "SELECT " + CurField + " FROM " + CurTable;
                    if (CurFieldID != null)
                    {
                        // CurID is pasted after LIKE as is: text IDs must arrive quoted by the
                        // caller, as SaveVariable does with 'KEY', while numbers can be passed
                        // bare. When CurFieldID is null there is no WHERE clause, and the first
                        // column of the last row in the table is returned.
                        Query = Query + " Where " + CurFieldID + " like " + CurID;

                    }

                    string Records = "";
                    // CurFileBase can be a short base name or a full path, because the
                    // single-record overload accepts a path containing a backslash.
                    NSClassDataBase.SQLite.GET.GetDataFromTable(Query, CurFileBase, ref Records);
                    return Records;

                }
                catch (Exception ex)
                {
                    NSDialog.FDialog ShowDialogError = new NSDialog.FDialog();
                    ShowDialogError.DlgIcon.ImageLocation = Application.StartupPath + "\\Image\\IconsDialog\\Error.png";
                    ShowDialogError.Message.AppendText("Не удалось получить данные из локального справочника. Возможно справочник повреждён или устарел. Сообщите администратору о проблеме.");
                    ShowDialogError.UserAnswer.Items.Add("- ОК");
                    ShowDialogError.UserAnswer.Items.Add("- Показать расширенную ошибку.");
                    ShowDialogError.UserAnswer.Items.Add("- Показать запрос.");
                    ShowDialogError.ShowDialog();
                    if (ShowDialogError.UserAnswer.SelectedIndex == 1)
                    {
                        ShowDialogError = new NSDialog.FDialog();
                        ShowDialogError.DlgIcon.ImageLocation = Application.StartupPath + "\\Image\\IconsDialog\\Error.png";
                        ShowDialogError.Message.AppendText(ex.ToString());
                        ShowDialogError.UserAnswer.Items.Add("- ОК.");
                        ShowDialogError.ShowDialog();

                    }
                    if (ShowDialogError.UserAnswer.SelectedIndex == 2)
                    {
                        ShowDialogError = new NSDialog.FDialog();
                        ShowDialogError.DlgIcon.ImageLocation = Application.StartupPath + "\\Image\\IconsDialog\\Error.png";
                        ShowDialogError.Message.AppendText(Query);
                        ShowDialogError.UserAnswer.Items.Add("- ОК.");
                        ShowDialogError.ShowDialog();

                    }
                    return "";
                }

            }//el
            //--------
            public static string GetInfoByID(string CurFileBase, string CurTable, string CurField, string CurFieldID1, string CurID1, string CurFieldID2, string CurID2)
            {
                string Query = "";
                try
                {
                    // Both key values must be present. Either one empty returns "" before any SQL
                    // is built.
                    if (CurID1 == "")
                    {
                        return "";
                    }
                    if (CurID2 == "")
                    {
                        return "";
                    }
                    Query = "SELECT " + CurField + " FROM " + CurTable;
                    // Only the first field name is checked for null. When it is null, both key
                    // conditions are left out and the whole table is read.
                    if (CurFieldID1 != null)
                    {
                        // Unlike the one-key overload, both keys are compared with "=" rather than
                        // LIKE. Text values still need quoting by the caller.
                        Query = Query + " Where " + CurFieldID1 + "= " + CurID1 + " AND " + CurFieldID2 + "= " + CurID2;

                    }

                    string Records = "";
                    // Returns the first column of the last matching row, or "" when nothing
                    // matches.
                    NSClassDataBase.SQLite.GET.GetDataFromTable(Query, CurFileBase, ref Records);
                    return Records;

                }
                catch (Exception ex)
                {
                    NSDialog.FDialog ShowDialogError = new NSDialog.FDialog();
                    ShowDialogError.DlgIcon.ImageLocation = Application.StartupPath + "\\Image\\IconsDialog\\Error.png";
                    ShowDialogError.Message.AppendText("Не удалось получить данные из локального справочника. Возможно справочник повреждён или устарел. Сообщите администратору о проблеме.");
                    ShowDialogError.UserAnswer.Items.Add("- ОК");
                    ShowDialogError.UserAnswer.Items.Add("- Показать расширенную ошибку.");
                    ShowDialogError.UserAnswer.Items.Add("- Показать запрос.");
                    ShowDialogError.ShowDialog();
                    if (ShowDialogError.UserAnswer.SelectedIndex == 1)
                    {
                        ShowDialogError = new NSDialog.FDialog();
                        ShowDialogError.DlgIcon.ImageLocation = Application.StartupPath + "\\Image\\IconsDialog\\Error.png";
                        ShowDialogError.Message.AppendText(ex.ToString());
                        ShowDialogError.UserAnswer.Items.Add("- ОК.");
                        ShowDialogError.ShowDialog();

                    }
                    if (ShowDialogError.UserAnswer.SelectedIndex == 2)
                    {
                        ShowDialogError = new NSDialog.FDialog();
                        ShowDialogError.DlgIcon.ImageLocation = Application.StartupPath + "\\Image\\IconsDialog\\Error.png";
                        ShowDialogError.Message.AppendText(Query);
                        ShowDialogError.UserAnswer.Items.Add("- ОК.");
                        ShowDialogError.ShowDialog();

                    }
                    return "";
                }

            }//el
             //--------


        }// el

    }



}
