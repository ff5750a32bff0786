/*
 * Lets one instance per name run by locking the first byte of a lock file. The stream is disposed
 * only after Application.Run returns, so the lock is held for the whole life of the main form.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace WinUtils
{
    public static class UniqueProgramInstance
    {
        /// <summary>
        /// Runs main_form unless another instance of name holds the lock on its file: then shows
        /// already_running.
        /// </summary>
        public static void SetUniqueInstance(string name, Type already_running, bool global, Type main_form)
        {
            // When global is set, the lock file goes in the common application data folder;
            // otherwise it goes in the temp folder.
            string folder = global ? Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) : Path.GetTempPath();
            using (FileStream lock_file = new FileStream(Path.Combine(folder, name + ".lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                try
                {
                    // FileShare.ReadWrite lets the open succeed even when another instance has the
                    // file, so it is this Lock call that throws IOException when that byte is
                    // already held.
                    lock_file.Lock(0, 1);
                }
                catch (IOException)
                {
                    using (Form form = (Form)Activator.CreateInstance(already_running))
                        form.ShowDialog();
                    return;
                }
                Application.Run((Form)Activator.CreateInstance(main_form));
            }
        }
    }
}
