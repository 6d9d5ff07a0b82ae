/*
 * Finds, stops and starts local programs through System.Diagnostics.Process, matching processes by
 * name given without the .exe extension.
 */
using System.Diagnostics;

namespace EVMETOR.UpgradeTool
{
    /// <summary>
    /// 本地程序的检测、关闭与启动，进程名不带.exe
    /// </summary>
    public static class RunLocalEXE
    {
        /// <summary>
        /// 是否有指定名称的进程在运行
        /// </summary>
        /// <param name="processName">进程名</param>
        /// <returns></returns>
        public static bool CheckExistByProcessName(string processName)
        {
            // GetProcessesByName gives an empty array when nothing matches, so the result is false
            // rather than an exception.
            return Process.GetProcessesByName(processName).Length > 0;
        }

        /// <summary>
        /// 关闭指定名称的所有进程，并等待其退出
        /// </summary>
        /// <param name="processName">进程名</param>
        public static void KillProcessByName(string processName)
        {
            foreach (Process process in Process.GetProcessesByName(processName))
            {
                process.Kill();
                // Waiting after each Kill means every matched process has exited before the method
                // returns.
                process.WaitForExit();
            }
        }

        /// <summary>
        /// 启动程序
        /// </summary>
        /// <param name="path">程序路径</param>
        /// <param name="arguments">启动参数</param>
        public static void Run(string path, string arguments)
        {
            // Returns without waiting for the started program, and the Process object from Start
            // is discarded.
            Process.Start(path, arguments);
        }
    }
}
