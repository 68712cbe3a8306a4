/*
 * Appends one tab-separated line (current time, user id, comment) to a log file in a Logs folder
 * beside the executable, creating the folder and file when missing. Before writing, it retries up
 * to ten times with random pauses while File.CheckedOpenFile reports the file busy. Every
 * exception is swallowed, so logging never stops the caller.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace NSClassFile
{
    internal class Log
    {
        /// <summary>
        ///     Записывает в лог-файл
        /// </summary>
        /// <param name="UserID">Идентификатор пользователя</param>
        /// <param name="Comment">Комментарий</param>
        public static void SaveLog(string UserID, string Comment, string UserForm)
        {
            try
            {
                if (!Directory.Exists(Application.StartupPath + "\\Logs\\"))
                    Directory.CreateDirectory(Application.StartupPath + "\\Logs\\");
                var i = 0;
                // One file per form per day, named from UserForm and today's date in yyyy-MM-dd
                // form.
                var FileName = Application.StartupPath + "\\Logs\\Log_" + UserForm + "_" +
                               DateTime.Today.ToString("yyyy-MM-dd") + ".log";
                if (!System.IO.File.Exists(FileName))
                {
                    System.IO.File.CreateText(FileName).Close();
                }

                if (System.IO.File.Exists(FileName))
                    while (File.CheckedOpenFile(FileName) != "" & System.IO.File.Exists(FileName) & i < 10)
                    {
                        i++;
                        // Each wait lasts 100 to 999 ms, so ten tries take at most about ten
                        // seconds.
                        Thread.Sleep(new Random().Next(100, 1000));
                    }

                // Writes even if the file is still busy after ten tries; a failure there ends in
                // the empty catch.
                System.IO.File.AppendAllText(FileName,
                    DateTime.Now + "\t" + UserID + "\t" +
                    Comment + "\t\r\n");
            }
            catch
            {
            }
        }
    }
}
