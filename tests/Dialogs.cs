using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using NSDialog;

namespace NSClass.Tests
{
    /// <summary>Answers the modal FDialog of an error path as a user would, from another thread.</summary>
    internal static class Dialogs
    {
        /// <summary>Picks answer Index on each of the next Count dialogs; the task gives their messages.</summary>
        public static Task<string[]> Answer(int Index = 0, int Count = 1)
        {
            return Task.Run(() => Enumerable.Range(0, Count).Select(_ => AnswerOne(Index)).ToArray());
        }

        private static string AnswerOne(int Index)
        {
            for (var Wait = 0; Wait < 400; Wait++)
            {
                var Dialog = Application.OpenForms.OfType<FDialog>().FirstOrDefault(F => F.Visible);
                if (Dialog != null)
                    return (string)Dialog.Invoke(new Func<string>(() =>
                    {
                        var Text = Dialog.Message.Text;
                        Dialog.UserAnswer.SelectedIndex = Math.Min(Index, Dialog.UserAnswer.Items.Count - 1);
                        return Text;
                    }));
                Thread.Sleep(50);
            }
            return null;
        }
    }
}
