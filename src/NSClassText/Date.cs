using System;
using System.Globalization;

namespace NSClassText
{
    /// <summary>
    ///     Работа с датами
    /// </summary>
    internal class Date
    {
        /// <summary>
        ///     Переводит время Unix (секунды с 01.01.1970 UTC) в DateTime
        /// </summary>
        /// <param name="UnixTime">Время Unix в виде текста</param>
        /// <param name="ToLocalTime">Истина - вернуть местное время, иначе UTC</param>
        public static DateTime ConvertUnixTime(string UnixTime, bool ToLocalTime)
        {
            var Time = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)
                .AddSeconds(double.Parse(UnixTime, CultureInfo.InvariantCulture));
            return ToLocalTime ? Time.ToLocalTime() : Time;
        }
    }
}
