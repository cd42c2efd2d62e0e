/*
 * Static helpers that show modal message boxes: Warning shows the text with an OK button, and
 * QuestionByBool returns true only when Yes is clicked.
 */
using System.Windows.Forms;

namespace GARTALIN.Client.Core.Utility
{
    public class SysMessage
    {
        public static void Warning(string text)
        {
            MessageBox.Show(text, "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public static bool QuestionByBool(string text)
        {
            return MessageBox.Show(text, "询问", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }
    }
}
