/*
 * Keeps at most one non-modal progress window in a static field. ShowProgress closes any current
 * window before showing a new one owned by parent. HideProgress closes the window and clears the
 * field, and does nothing when no window is shown.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TrayIconAPI
{
    /// <summary>
    /// A small window with a text, shown without blocking while a program runs.
    /// </summary>
    public class Progress : Form
    {
        private static Progress m_Current;
        private Progress(string text)
        {
            Text = Config.ApplicationName;
            ClientSize = new Size(280, 60);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterScreen;
            // The text passed in is a language key, so it is translated here.
            Controls.Add(new Label { Text = MainForm.Translate(text), Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
        }
        public static void ShowProgress(string text, Form parent)
        {
            // Closing the current window first means a second call can't leave an earlier window
            // open.
            HideProgress();
            m_Current = new Progress(text);
            m_Current.Show(parent);
        }
        public static void HideProgress()
        {
            if (m_Current != null) m_Current.Close();
            m_Current = null;
        }
    }
}
