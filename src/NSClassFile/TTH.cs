using System;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;
using NSClassText;
using NSClassFile;
using NSDialog;
using NSMain;
using ThexCS;

namespace NSClassFile
{
    /// <summary>
    ///     Работа с хэшем файла
    /// </summary>
    internal class TTH
    {
        /// <summary>Быстро. Создание результирующего хэша будет занимать гораздо меньше времени.</summary>
        private const int THEX_THREADED = 0;

        /// <summary>Средне. Создание результирующего хэша будет занимать среднее количество времени.</summary>
        private const int THEX_OPTIMIZED = 1;

        /// <summary>Медленно. Создание результирующего хэша будет занимать больше количество времени.</summary>
        private const int THEX = 2;

        /// <summary>
        ///     Возвращает правильный TTH файла
        /// </summary>
        /// <param name="Filename">Полный путь к файлу</param>
        /// <returns>Возвращает строку</returns>
        public static string GetTTH(string Filename)
        {
            if (System.IO.File.Exists(Filename))
            {
                // Defaults to the optimized method. A missing file returns "" without showing the
                // error balloon.
                return GetTTH(Filename, THEX_OPTIMIZED);
            }

            return "";
        }

        /// <summary>
        ///     Возвращает TTH файла
        /// </summary>
        /// <param name="Filename">Полный путь к файлу</param>
        /// <param name="Method">Метод вычисления хэша файла: 0 - быстро, 1 - оптимально, 2 - медленно.</param>
        /// <returns>Возвращает строку</returns>
        public static string GetTTH(string Filename, int Method)
        {
            // When the file cannot be opened, a tray balloon reports the reason and "" is returned
            // in place of a hash. The dialog is only built to hold the message text; it is never
            // shown and is disposed once the text is taken.
            var Answer = File.CheckedOpenFile(Filename);
            if (Answer != "")
            {
                var NewDialog = new FDialog();
                NewDialog.DlgIcon.ImageLocation = Application.StartupPath +
                                                  @"\Image\IconsDialog\Error.png";
                NewDialog.Message.AppendText("Не удалось получить TTH файла, поскольку " + Answer);
                NewDialog.Message.AppendText(
                    "Попробуйте закрыть указанный файл (если он открыт вами). Если это не поможет, то попробуйте перезапустить КМС-ИК (и закрыть все его копии) и повторить попытку еще раз. Если ошибка останется, сообщите администратору о проблеме.");
                NewDialog.UserAnswer.Items.Add("- ОК.");
                var resources = new System.ComponentModel.ComponentResourceManager(typeof(FMain));
                // A new tray icon is created on every failure; a timer disposes it once its balloon
                // has had its time (Mono does not raise BalloonTipClosed when the balloon times out).
                var TrayIcon = new NotifyIcon();
                TrayIcon.Icon = (Icon) resources.GetObject("notifyUpdate.Icon");
                TrayIcon.Visible = true;
                TrayIcon.BalloonTipText = NewDialog.Message.Text;
                NewDialog.Dispose();
                TrayIcon.BalloonTipTitle = "КМС - Информационный Комплекс";
                TrayIcon.BalloonTipIcon = ToolTipIcon.Error;
                TrayIcon.ShowBalloonTip(1000);
                var HideTimer = new Timer { Interval = 1000 };
                HideTimer.Tick += (sender, e) => { HideTimer.Dispose(); TrayIcon.Dispose(); };
                HideTimer.Start();
                return "";
            }

            // If Method is not 0, 1 or 2, none of the cases run. The hash then stays this one-byte
            // array and its Base32 string is returned.
            var TTH = new byte[1];
            switch (Method)
            {
                case THEX_THREADED:
                    TTH = new ThexThreaded().GetTTH_Value(Filename);
                    break;
                case THEX_OPTIMIZED:
                    TTH = new ThexOptimized().GetTTH(Filename);
                    break;
                case THEX:
                    TTH = new Thex().GetTTH(Filename);
                    break;
            }

            // Tiger tree hashes are usually written in Base32, which is the text form used for TTH
            // identifiers.
            return Base32.ToBase32String(TTH);
        }
    }
}
