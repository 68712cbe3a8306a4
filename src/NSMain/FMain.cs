using System.Windows.Forms;

namespace NSMain
{
    /// <summary>
    /// Главная форма программы в простейшем виде: в этой библиотеке у неё нет окна, только имя
    /// "FMain" и ресурсы (значок notifyUpdate.Icon для уведомлений в трее).
    /// </summary>
    public class FMain : Form
    {
        public FMain()
        {
            Name = "FMain";
        }
    }
}
