using NSClassSevenZIP;
using System;
using System.IO;
using System.Windows.Forms;

namespace NSClassSevenZIP
{
    /// <summary>
    /// Запаковщик, с генерацией TTH
    /// </summary>
    class ArchiveFile
    {
		/// <summary>
		/// Cоздание архива с TTH
		/// </summary>
		/// <param name="FileForArchive">Файл для архивации</param>
		/// <param name="Destination">Куда сохранить</param>
		/// <param name="ArchiveName">.7z архив</param>
		/// <param name="Password">Пароль</param>
		public static void CreateArchiveWithTTH(string FileForArchive, string Destination, string ArchiveName, string Password)
        {
			// The trailing backslash lets ArchivePath join cleanly. An empty Destination makes
			// Substring throw.
			if (Destination.Substring(Destination.Length - 1, 1) != @"\")
                Destination = Destination + @"\";
            string ArchivePath = Destination + ArchiveName;
            //Разбиваем файл; если упаковка не удалась, список частей не пишется
            if (SevenZip.AddToArchive(FileForArchive, ArchivePath + @"\" + ArchiveName, Password, "10", false, "7z") != "")
                return;

            if (Destination.Substring(Destination.Length - 1, 1) != @"\")
                Destination = Destination + @"\";
            // Only split volumes match, e.g. "Name.7z.001" and "Name.7z.002".
            String[] parts = Directory.GetFiles(ArchivePath, ArchiveName + ".7z.*");

            if (File.Exists(ArchivePath + @"\" + ArchiveName + @"_PARTS_TTH.XML"))
            {
                File.Delete(ArchivePath + @"\" + ArchiveName + @"_PARTS_TTH.XML");
            }

            // The file is recreated empty so the single AppendAllText below holds the whole list
            // and nothing from an earlier run.
            File.Create(ArchivePath + @"\" + ArchiveName + @"_PARTS_TTH.XML").Close();
            
            string XMLBlocks = "<?xml version=\"1.0\" encoding=\"windows-1251\"?><PARTS ZIPFILES = \"" + parts.Length.ToString() + "\">";

            for (int i = 0; i < parts.Length; i++)
            {
                var tth = NSClassFile.TTH.GetTTH(parts[i], 1);
                // Stored part names are the parts' file names inside the archive folder.
                parts[i] = Path.GetFileName(parts[i]);
                XMLBlocks= XMLBlocks+ "<ZIP FILENAME=\"" + parts[i] + "\" TTH=\"" + tth + "\" />";
            }
            XMLBlocks = XMLBlocks + "</PARTS>";
            // Written in the windows-1251 encoding that the XML declaration names.
            File.AppendAllText(ArchivePath + @"\" + ArchiveName + @"_PARTS_TTH.XML", XMLBlocks, System.Text.Encoding.GetEncoding(1251));
        }

    }
}
