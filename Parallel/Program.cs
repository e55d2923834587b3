/*
 * Starts the main form unless another process with the same name is already running, in which case
 * it exits at once.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;

namespace CalviTec
{
    static class Program
    {
        /// <summary>
        ///  アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            // 多重起動防
            if (!ExistInstance())
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new MainForm());
            }
        }

        /// <summary>
        ///  プロセスの多重起動をチェック
        /// </summary>
        /// <returns></returns>
        public static bool ExistInstance()
        {
            String me = Process.GetCurrentProcess().ProcessName;
            // The count includes this process, so more than one means another instance exists.
            if (Process.GetProcessesByName(me).Length > 1)
            {
                return true;
            }
            return false;
        }
    }
}
