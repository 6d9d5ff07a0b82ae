// 替身：代替 Windows Script Host 的 COM 互操作程序集 IWshRuntimeLibrary（此类机器上没有 COM）。
// 只含 Global.CreateShortcut 调用的成员；Save 把快捷方式的目标写成一个文本文件。
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string WorkingDirectory { get; set; }
        string IconLocation { get; set; }
        int WindowStyle { get; set; }
        void Save();
    }

    public class WshShellClass
    {
        public object CreateShortcut(string pathLink)
        {
            return new WshShortcut(pathLink);
        }

        private class WshShortcut : IWshShortcut
        {
            private readonly string _fullName;

            public WshShortcut(string fullName) { _fullName = fullName; }

            public string TargetPath { get; set; }
            public string WorkingDirectory { get; set; }
            public string IconLocation { get; set; }
            public int WindowStyle { get; set; }

            public void Save()
            {
                // A real WshShell shortcut is saved as a binary shell link. Here it is four text
                // lines: target, working directory, icon and window style.
                File.WriteAllLines(_fullName, new[] { TargetPath, WorkingDirectory, IconLocation, WindowStyle.ToString() });
            }
        }
    }
}
