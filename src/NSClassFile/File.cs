using System;
using System.Drawing;
using System.IO;

namespace NSClassFile
{
    /// <summary>
    ///     Работа с файлом
    /// </summary>
    internal class File
    {
        /// <summary>
        ///     Подгружает изображение класса Image
        /// </summary>
        /// <param name="Filename">Полный путь к файлу</param>
        /// <returns>Возвращает класс Image; null - если неуспешно</returns>
        public static Image LoadImage(string Filename)
        {
            // Returns null when the file is missing. An unreadable or non-image file throws to the
            // caller.
            if (System.IO.File.Exists(Filename))
            {
                var FileStream = new FileStream(Filename, FileMode.Open, FileAccess.Read);
                // GDI+ images loaded from a stream need that stream kept open for the image's
                // whole lifetime, so the image gets an in-memory copy of the file, and the file
                // itself is closed at once, even when it is not an image.
                var Memory = new MemoryStream();
                FileStream.CopyTo(Memory);
                FileStream.Close();
                return Image.FromStream(Memory);
            }

            return null;
        }

        /// <summary>
        ///     Проверяет, можно ли повторно открыть файл
        /// </summary>
        /// <param name="Filename">Полный путь к файлу</param>
        /// <returns>Возвращает пустую строку, если файл свободен или текст ошибки доступа</returns>
        public static string CheckedOpenFile(string Filename)
        {
            // Tests access by opening the file for reading with FileShare.Read. This fails
            // whenever another handle holds write access, so an empty result means the file is
            // free to open.
            try
            {
                if (!System.IO.File.Exists(Filename))
                    return "Файл не существует!";
                var TestStream = new FileStream(Filename, FileMode.Open, FileAccess.Read, FileShare.Read);
                TestStream.Close();
                return "";
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>
        ///     Возвращает имя файла из полного пути
        /// </summary>
        /// <param name="Source">Полный путь к файлу</param>
        /// <returns>Имя файла</returns>
        public static string GetFilename(string Source)
        {
            // Strips everything up to the last backslash. Example: "C:\a\b.txt" becomes "a\b.txt",
            // then "b.txt". Forward slashes are not treated as separators.
            while (Source.IndexOf("\\") != -1)
                Source = Source.Substring(Source.IndexOf("\\") + 1, Source.Length - 1 - Source.IndexOf("\\"));
            return Source;
        }

        /// <summary>
        /// Ensures a trailing backslash. An empty input stays empty, so it does not become a root
        /// path.
        /// </summary>
        public static string CheckPath(string Destination)
        {
            if (Destination == "") return "";
            if (Destination.Substring(Destination.Length - 1, 1) != "\\")
                Destination = Destination + "\\";
            return Destination;
        }

        /// <summary>
        /// Returns 0 for a missing file, which is the same value as for an empty file.
        /// </summary>
        public static long GetFileSize(string Destination)
        {
            var FileInfo = new FileInfo(Destination);
            if (FileInfo.Exists)
                return FileInfo.Length;

            return 0;
        }
    }
}
