/*
 * Packs and unpacks archives by running the 7-Zip console or GUI executable from the Plugins
 * folder beside the program and waiting for it to exit. Both methods build a command line from
 * their arguments and treat exit codes 0 and 1 as success. On any other code they run the same
 * command a second time and turn that run's code into an exception. AddToArchive reports success
 * with an empty string and failure with the text "Ошибка". ExtractFromArchive returns a bool and
 * shows an error dialog before returning false.
 */
using NSDialog;
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using System.IO;
namespace NSClassSevenZIP
{
	/// <summary>
	/// Pack and unpack 7z files, if installed.
	/// </summary>
	class SevenZip
	{
		/// <summary>
		/// Create archive with files.
		/// </summary>
		/// <param name="fileNames">Files for pack.</param>
		/// <param name="archiveName">Directory for archive.</param>
		/// <param name="Password">If your need password.</param>
		public static string AddToArchive(string fileNames, string archiveName, String Password, string SizeBlocks, Boolean isHide, String Method)
		{
			try
			{
				string archiver;
				// isHide picks the console 7z.exe and hides its window; otherwise the GUI 7zG.exe
				// is used.
				if (!isHide)
				{
					archiver = Application.StartupPath + @"\Plugins\7zG.exe";
				}
				else
				{
					archiver = Application.StartupPath + @"\Plugins\7z.exe";
				}

				if (!File.Exists(archiver))
					throw new Exception("Архиватор 7z по пути \"" + archiver + "\" не найден");

				ProcessStartInfo startInfo = new ProcessStartInfo();
				startInfo.FileName = archiver;

				// Method selects the command. "7z" and "zip" add recursively in that format, and
				// "update" updates without prompts. "update" is matched case-insensitively, the
				// other two exactly.
				if (Method == "7z")
					startInfo.Arguments = " a -t7z -r ";
				if (Method == "zip")
					startInfo.Arguments = " a -tzip -r ";
				if (Method.ToLower() == "update")
					startInfo.Arguments = " u -y ";
				
				if (Password.Trim() != "") startInfo.Arguments += " -p" + QuotePassword(Password.Trim()) + " ";
				// SizeBlocks is a volume size in megabytes, so "10" adds -v10m and splits the
				// archive into 10 MB parts.
				if (SizeBlocks != "") startInfo.Arguments += " -v" + SizeBlocks + "m ";
				// The archive name comes before the file list, as 7z expects right after the
				// command and switches.
				startInfo.Arguments += "\"" + archiveName + "\"";
				startInfo.Arguments += " \"" + fileNames + "\"";
                if (isHide)
                    startInfo.WindowStyle = ProcessWindowStyle.Hidden;

                int exitCode = 0;
				using (Process process = Process.Start(startInfo))
				{
					process.WaitForExit();
					exitCode = process.ExitCode;
				}

				if (!((exitCode == 0) || (exitCode == 1)))
				{
					using (Process process = Process.Start(startInfo))
					{
						// The one-second pause only delays this thread; the second process has
						// already started.
						Thread.Sleep(1000);

						process.WaitForExit();

						switch (process.ExitCode)
						{
						case 0:         // Нормальное завершение программы.
							return "";
						case 1:         // Не фатальная ошибка — были предупреждения.
							return "";

						case 2:         // Фатальная ошибка — программа прервана.
							throw new Exception("Фатальная ошибка");

						case 7:         // Ошибка в командной строке.
							throw new Exception("Ошибка в командной строке");

						case 8:         // Ошибка при недостатке памяти.
							throw new Exception("Недостаточно памяти для выполнения операции");

						case 225:       // Операция прервана пользователем.
							throw new Exception("Пользователь отменил выполнение операции");

						default:
							throw new Exception("Архиватор 7z вернул недокументированный код ошибки: " + process.ExitCode.ToString());
						}
					}
				};
				return "";
			}
			catch
			{
				// Every exception, including a missing executable or a failed second run, becomes
				// the same text, and the exception message is dropped.
				return "Ошибка";
			}
		}

		/// <summary>
		/// Extract files from an archive.
		/// </summary>
		/// <param name="archiveName">Archive name.</param>
		/// <param name="outputFolder">Directory for outputting extracted files. If directory does not exist, it will be created.</param>
		/// <param name="Password">If you need password.</param>
		public static bool ExtractFromArchive(string archiveName, string outputFolder, string Password, bool isHide)
        {
			try
			{
				string archiver;
				if (isHide)
				{
					archiver = Application.StartupPath + @"\Plugins\7z.exe";
				}
				else
				{
					archiver = Application.StartupPath + @"\Plugins\7zG.exe";
				}

				if (!File.Exists(archiver))
                    throw new Exception("Архиватор 7z по пути \"" + archiver + "\" не найден");

                if (!File.Exists(archiveName))
                    throw new Exception("Файл архива \"" + archiveName + "\" не найден");

				// The output folder is created beforehand. The -o switch takes the quoted path
				// directly after it, with no space.
				if (!Directory.Exists(outputFolder))
                    Directory.CreateDirectory(outputFolder);

				ProcessStartInfo startInfo = new ProcessStartInfo();
				startInfo.FileName = archiver;
				// x extracts with full paths, and -y answers yes to every prompt, so existing
				// files are overwritten.
				startInfo.Arguments = " x";
				startInfo.Arguments += " -y ";
				// Trimmed as in AddToArchive, so the password that packed an archive opens it.
				if (Password.Trim() != "") startInfo.Arguments += " -p" + QuotePassword(Password.Trim()) + " ";
				startInfo.Arguments += " \"" + archiveName + "\"";
                startInfo.Arguments += " -o" + "\"" + outputFolder + "\"";
                if (isHide)
                    startInfo.WindowStyle = ProcessWindowStyle.Hidden;

                int exitCode = 0;
				using (Process process = Process.Start(startInfo))
				{
					process.WaitForExit();
					exitCode = process.ExitCode;
				}

				if (!((exitCode == 0) || (exitCode == 1)))
				{
					using (Process process = Process.Start(startInfo))
					{
						Thread.Sleep(1000);

						process.WaitForExit();
                        
						switch (process.ExitCode)
						{
						case 0:         // Нормальное завершение программы.
							return true;
						case 1:         // Не фатальная ошибка — были предупреждения.
                            return true;

						case 2:         // Фатальная ошибка — программа прервана.
							throw new Exception("Фатальная ошибка");

						case 7:         // Ошибка в командной строке.
							throw new Exception("Ошибка в командной строке");

						case 8:         // Ошибка при недостатке памяти.
							throw new Exception("Недостаточно памяти для выполнения операции");

						case 225:       // Операция прервана пользователем.
							throw new Exception("Пользователь отменил выполнение операции");

						default:
							throw new Exception("Архиватор 7z вернул недокументированный код ошибки: " + process.ExitCode.ToString());
						}
					}
				};
                return true;
			}
			catch (Exception err)
			{
				// The dialog offers two answers. Choosing the second (index 1) opens another
				// dialog with the full exception text, including the stack trace.
				FDialog f = new FDialog();
				f.DlgIcon.ImageLocation = Application.StartupPath + @"\Image\IconsDialog\Error.png";
				f.Message.AppendText("При попытке распаковать архив " + archiveName + ". Произошла ошибка. Возможно архив не скачался полностью или конечные файлы используются КМС-ИК или другой программой. Так же возможно кончилось место на диске.");
                f.Message.AppendText("КМС-ИК попробует позже перезакачать архив и распаковать его. Если ошибка останется, попробуйте перезагрузить КМС-ИК. Если и это не поможет, сообщите администратору для решения проблемы.");
                f.UserAnswer.Items.Add("- Продолжить работу.");
				f.UserAnswer.Items.Add("- Показать расширенную ошибку.");
                f.Focus();
                f.ShowDialog();
				if (f.UserAnswer.SelectedIndex == 1)
                    {
					f.Dispose();
					f = new FDialog();
					f.DlgIcon.ImageLocation = Application.StartupPath + @"\Image\IconsDialog\Error.png";
					f.Message.AppendText(err.ToString());
					f.UserAnswer.Items.Add("- ОК.");
					f.ShowDialog();
				}
				f.Dispose();
				return false;
			}
		}

		/// <summary>
		/// Password as a single quoted 7z argument.
		/// </summary>
		private static string QuotePassword(string Password)
		{
			// Double quotes are removed rather than escaped, since one would end the quoted
			// argument. Null becomes an empty pair of quotes, and ab"c gives "abc".
			return "\"" + (Password ?? "").Replace("\"", "") + "\"";
		}
	}
}
