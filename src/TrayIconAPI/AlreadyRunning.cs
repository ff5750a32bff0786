/*
 * A fixed, centred dialog with a translated message and an OK button; if a key has no text in the
 * loaded language, the key itself is shown.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TrayIconAPI
{
    /// <summary>
    /// Tells that another instance of the tray runs.
    /// </summary>
    public class AlreadyRunning : Form
    {
        public AlreadyRunning()
        {
            Text = Config.ApplicationName;
            ClientSize = new Size(280, 90);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            // DialogResult OK makes a click close the dialog when it is shown modally, and as the
            // AcceptButton the Enter key presses it too.
            Button ok = new Button { Text = MainForm.Translate("TRAY_OK"), DialogResult = DialogResult.OK, Bounds = new Rectangle(100, 55, 80, 25) };
            AcceptButton = ok;
            Controls.Add(new Label { Text = MainForm.Translate("TRAY_ALREADY_RUNNING"), Bounds = new Rectangle(10, 10, 260, 40) });
            Controls.Add(ok);
        }
    }
}
