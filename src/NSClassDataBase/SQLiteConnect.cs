using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows.Forms;
using NSClassFile;
using NSDialog;
using static NSClassDataBase.SQLite;

namespace NSClassDataBase
{
    /// <summary>
    ///     Этот класс предназначен для выполнения операций с базой данных SQLite
    /// </summary>
    internal class SQLiteConnect
    {
        /// <summary>Набор названий столбцов таблицы.</summary>
        internal string[] ColName = new string[0];

        /// <summary>Набор типов столбцов таблицы.</summary>
        internal string[] ColType = new string[0];

        /// <summary>Список данных таблицы.</summary>
        internal List<List<string>> Records = new List<List<string>>();

        /// <summary>Устанавливает новое значение выбранной записи, указанному полю.</summary>
        /// <param name="RowIndex">Индекс строки, записи.</param>
        /// <param name="FieldName">Название колонки, поля.</param>
        /// <param name="Values">Значение для установки.</param>
        /// <returns>Возвращает истину в случае успеха, иначе ложь.</returns>
        internal bool SetRecord(int RowIndex, string FieldName, string Values)
        {
            // Treats Records and ColName as a grid: row i of Records holds values in the same
            // order as ColName. Field names match case-insensitively and without surrounding
            // spaces. A row index outside the grid gives false.
            if (Records.Count <= RowIndex || RowIndex < 0)
                return false;

            // The first matching column wins, so with duplicate names only the first one can be
            // set.
            for (var i = 0; ColName.Length > i; i++)
            {
                if (ColName[i].ToUpper().Trim() == FieldName.ToUpper().Trim())
                {
                    Records[RowIndex][i] = Values;
                    return true;
                }
            }

            var FieldDialog = new FDialog();
            FieldDialog.DlgIcon.ImageLocation = Application.StartupPath + @"\Image\IconsDialog\Warning.png";
            FieldDialog.Message.AppendText("При парсировании записи из базы не найдено требуемое поле для внесения изменения: " +
                                 FieldName + ". ");
            FieldDialog.Message.AppendText("\r\nДоступные поля: ");
            for (var i = 0; ColName.Length > i; i++)
            {
                if (i > 0) FieldDialog.Message.AppendText(", ");
                FieldDialog.Message.AppendText(ColName[i]);
            }

            FieldDialog.UserAnswer.Items.Add("- Сообщу администратору.");
            FieldDialog.ShowDialog();
            return false;
        }

        /// <summary>Создает набор названий и типов столбцов таблицы базы.</summary>
        /// <param name="DestBaseName">Наименование локальной базы.</param>
        /// <param name="Table">Имя таблицы.</param>
        /// <returns>Возвращает истину в случае успеха, иначе ложь.</returns>
        public bool GetSchemaTable(string DestBaseName, string Table)
        {
            try
            {
                string ConnBase = Application.StartupPath + "\\db\\" + DestBaseName + ".db3";
                var Connect = new SQLiteConnection(string.Format("Data Source={0};", ConnBase));
                // The table name is double-quoted with inner quotes doubled, so any name is passed
                // as a single identifier. A null name becomes "".
                var SQL = new SQLiteCommand("PRAGMA table_info(\"" + (Table ?? "").Replace("\"", "\"\"") + "\");",
                    Connect);
                Connect.Open();
                int i = 0;
                var Reader = SQL.ExecuteReader();
                // An unknown table yields no rows. ColName and ColType are then left empty, and
                // the method still returns true.
                Array.Resize(ref ColName, 0);
                Array.Resize(ref ColType, 0);
                if (Reader.HasRows)
                {
                    foreach (var DR in Reader)
                    {
                        // The arrays grow one entry at a time.
                        Array.Resize(ref ColName, i + 1);
                        Array.Resize(ref ColType, i + 1);
                        ColName[i] = Reader["name"].ToString();
                        ColType[i] = Reader["type"].ToString();
                        i++;
                    }
                }

                // If anything throws, the connection and command are not disposed, and a modal
                // error dialog is shown.
                Connect.Close();
                SQL.Dispose();
                Connect.Dispose();
            }
            catch (Exception e)
            {
                var NewDialog = new FDialog();
                NewDialog.DlgIcon.ImageLocation = Application.StartupPath + @"\Image\IconsDialog\Error.png";
                NewDialog.Message.AppendText("Произошла ошибка:" + e.Message);
                NewDialog.UserAnswer.Items.Add("- Сообщу администратору.");
                NewDialog.ShowDialog();
                return false;
            }

            return true;
        }

        /// <summary>Создает два набора данных, первый это название и тип столбцов, второй - содержит данные таблицы.</summary>
        /// <param name="Query">SQL запрос.</param>
        /// <param name="SourceBase">Локальная база.</param>
        /// <returns>Возвращает истину в случае успеха, иначе ложь.</returns>
        internal bool GetDataFromTable(string Query, string SourceBase)
        {
            return GET.GetDataFromTable(Query, SourceBase, ref ColName, ref ColType, ref Records);
        }

        /// <summary>
        /// Создает два набора данных, первый это название и тип столбцов,
        /// второй - содержит данные таблицы и пустую первую сторону.
        /// </summary>
        /// <param name="Query">SQL запрос.</param>
        /// <param name="SourceBase">Локальная база.</param>
        /// <returns>Возвращает истину в случае успеха, иначе ложь.</returns>
        internal bool GetDataFromTableWithEmptyFirstRow(string Query, string SourceBase)
        {
            // Inserts a row of empty strings at index 0, one per column. It typically gives a
            // ComboBox filled from Records a blank first choice, and it shifts every data row
            // index up by one.
            var Success = GET.GetDataFromTable(Query, SourceBase, ref ColName, ref ColType, ref Records);
            if (!Success)
                return false;
            var Temp = new List<string>();
            for (var i = 0; ColName.Length > i; i++)
                Temp.Add("");
            Records.Insert(0, Temp);
            return true;
        }

        /// <summary>Возвращает определенной запись, указанной строке и названием поля.</summary>
        /// <param name="RowIndex">Индекс строки, записи.</param>
        /// <param name="FieldName">Название колонки, поля.</param>
        /// <returns>Возвращает записанное значение; в случае ошибки - пустую строку.</returns>
        internal string GetRecord(int RowIndex, string FieldName)
        {
            // As in SetRecord, a row index past the last row gives "". A negative index shows a
            // warning first.
            if (Records.Count <= RowIndex)
                return "";
            if (RowIndex < 0)
            {
                var IndexDialog = new FDialog();
                IndexDialog.DlgIcon.ImageLocation = Application.StartupPath + @"\Image\IconsDialog\Warning.png";
                IndexDialog.Message.AppendText("Для парсировании записи передан отрицательный индекс для поля " +
                                     FieldName + ". ");
                IndexDialog.UserAnswer.Items.Add("- Сообщу администратору.");
                IndexDialog.ShowDialog();
                return "";
            }

            // The lookup is case-insensitive and trimmed. An unknown field shows a modal warning
            // and returns "".
            for (var i = 0; ColName.Length > i; i++)
            {
                if (ColName[i].ToUpper().Trim() == FieldName.ToUpper().Trim())
                {
                    return Records[RowIndex][i];
                }
            }

            var FieldDialog = new FDialog();
            FieldDialog.DlgIcon.ImageLocation = Application.StartupPath + @"\Image\IconsDialog\Warning.png";
            FieldDialog.Message.AppendText("При парсировании записи из базы не найдено требуемое поле " + FieldName + ". ");
            FieldDialog.UserAnswer.Items.Add("- Сообщу администратору.");
            FieldDialog.ShowDialog();
            return "";
        }

        /// <summary>Возвращает определенной запись, указанной строке и индексу столбца поля. Используется только для однострочных текстовых полей.</summary>
        /// <param name="RowIndex">Индекс строки, записи.</param>
        /// <param name="ColIndex">Индекс колонки, поля.</param>
        /// <returns>Возвращает записанное значение; в случае ошибки - пустую строку.</returns>
        internal string GetRecord(int RowIndex, int ColIndex)
        {
            // Values returned by column index are trimmed, unlike GetRecord by field name.
            if (Records.Count <= RowIndex)
            {
                var RowDialog = new FDialog();
                RowDialog.DlgIcon.ImageLocation = Application.StartupPath + @"\Image\IconsDialog\Warning.png";
                RowDialog.Message.AppendText("При парсировании записи из базы указан индекс строки больше чем их общее количество. ");
                RowDialog.UserAnswer.Items.Add("- Сообщу администратору.");
                RowDialog.ShowDialog();
                return "";
            }

            // A negative ColIndex passes this check and throws from the indexer.
            if (ColName.Length > ColIndex)
            {
                return Records[RowIndex][ColIndex].Trim();
            }

            var ColumnDialog = new FDialog();
            ColumnDialog.DlgIcon.ImageLocation = Application.StartupPath + @"\Image\IconsDialog\Warning.png";
            ColumnDialog.Message.AppendText("При парсировании записи из базы указан индекс колонки больше чем их общее количество. ");
            ColumnDialog.UserAnswer.Items.Add("- Сообщу администратору.");
            ColumnDialog.ShowDialog();
            return "";
        }

        /// <summary>Копирует из значений таблицы в ComboBox.</summary>
        /// <param name="cbComboBox">ComboBox для записи.</param>
        /// <param name="Column">Номер колонки.</param>
        internal void SetListComboBox(ref ComboBox cbComboBox, int Column)
        {
            // One ComboBox item per row, taken from a single column. Values are trimmed, and
            // missing columns show a dialog once per row.
            cbComboBox.Items.Clear();
            for (var i = 0; Records.Count > i; i++)
            {
                cbComboBox.Items.Add(GetRecord(i, Column));
            }
        }

        /// <summary>
        /// Each CopyArray overload returns one string per row. The multi-column overloads join
        /// values with single spaces, and a missing column contributes "" plus a dialog for every
        /// row.
        /// </summary>
        internal string[] CopyArray(int Column)
        {
            var Temp = new string[0];
            Array.Resize(ref Temp, Records.Count);
            for (var i = 0; Records.Count > i; i++)
            {
                Temp[i] = GetRecord(i, Column);
            }

            return Temp;
        }

        internal string[] CopyArray(string Column)
        {
            var Temp = new string[0];
            Array.Resize(ref Temp, Records.Count);
            for (var i = 0; Records.Count > i; i++)
            {
                Temp[i] = GetRecord(i, Column);
            }

            return Temp;
        }

        internal string[] CopyArray(string Column1, string Column2)
        {
            var Temp = new string[0];
            Array.Resize(ref Temp, Records.Count);
            for (var i = 0; Records.Count > i; i++)
            {
                Temp[i] = GetRecord(i, Column1) + " " + GetRecord(i, Column2);
            }

            return Temp;
        }

        internal string[] CopyArray(
            string Column1,
            string Column2,
            string Column3)
        {
            var Temp = new string[0];
            Array.Resize(ref Temp, Records.Count);
            for (var i = 0; Records.Count > i; i++)
            {
                Temp[i] = GetRecord(i, Column1) + " " + GetRecord(i, Column2) + " " +
                          GetRecord(i, Column3);
            }

            return Temp;
        }

        /// <summary>Копирует из значений таблицы в ComboBox.</summary>
        /// <param name="cbComboBox">ComboBox для записи.</param>
        /// <param name="NameColumn">НАзвание колонки.</param>
        internal void SetListComboBox(ref ComboBox cbComboBox, string NameColumn)
        {
            // Uses the name lookup. An unknown column shows one warning dialog per row and adds ""
            // items.
            cbComboBox.Items.Clear();
            for (var i = 0; Records.Count > i; i++)
            {
                cbComboBox.Items.Add(GetRecord(i, NameColumn));
            }
        }
    }
}
