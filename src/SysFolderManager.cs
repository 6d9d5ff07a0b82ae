/*
 * Looks up the current user's special folder paths as recorded under the Explorer Shell Folders
 * key in the registry. The constructor opens that key once, walking its path one subkey at a time,
 * and keeps it for the life of the object. GetFolder then maps a folder type to its value name and
 * returns that value as a string. Only a single folder type maps to a value name; any other input
 * throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Security;
using System.Security.Principal;
using Microsoft.Win32;

namespace EVMETOR.UpgradeTool
{
    /// <summary>
    /// 要获取的系统文件夹路径的类型
    /// Each member is a single distinct bit, so any combination of them stays distinguishable.
    /// </summary>
    public enum EnSysFolderType
    {
        /// <summary>
        /// 桌面
        /// </summary>
        Desktop = 1,
        /// <summary>
        /// 收藏夹
        /// </summary>
        Favorites = 2,
        /// <summary>
        /// 最近文档
        /// </summary>
        Recent = 4,
        /// <summary>
        /// 程序菜单
        /// </summary>
        Programe = 8,
        /// <summary>
        /// 发送到菜单中的文件夹
        /// </summary>
        Sendto = 16,
        /// <summary>
        /// cookies
        /// </summary>
        Cookies = 32,
        /// <summary>
        /// 启动菜单中的文件夹
        /// </summary>
        Startup = 64
    }
    public class SysFolderManager
    {
        /// <summary>
        /// The leading backslash is required, because OpenRegistryPath drops the first character
        /// before splitting the path on backslashes.
        /// </summary>
        private const string CurrentPath = @"\software\microsoft\windows\currentversion\explorer\shell folders";
        private RegistryKey folders;//注册表文件夹节点

        public SysFolderManager()
        {
            folders = OpenRegistryPath(Registry.CurrentUser, CurrentPath);
        }
        /// <summary>
        /// 获取指定类型的系统文件夹路径
        /// </summary>
        /// <param name="type">指定的文件夹类型</param>
        /// <returns>指定类型的系统文件夹路径</returns>
        public string GetFolder(EnSysFolderType type)
        {

            // The key is read here only; OpenSubKey with one argument opened it without write
            // access.
            return folders.GetValue(GetRegKey(type)).ToString();
        }
        /// <summary>
        /// 打开注册表路径
        /// </summary>
        /// <param name="root"></param>
        /// <param name="s"></param>
        /// <returns></returns>
        private RegistryKey OpenRegistryPath(RegistryKey root, string s)
        {
            // Strips the leading separator and adds a trailing one so that every segment ends in a
            // backslash: \a\b becomes a\b\, which opens a, then b, and the loop stops once s is
            // empty.
            s = s.Remove(0, 1) + @"\";
            while (s.IndexOf(@"\") != -1)
            {
                root = root.OpenSubKey(s.Substring(0, s.IndexOf(@"\")));
                s = s.Remove(0, s.IndexOf(@"\") + 1);
            }
            return root;
        }
        /// <summary>
        /// Programe maps to the value name Programs; a combined value such as Desktop | Favorites,
        /// which is 3, matches no case and throws.
        /// </summary>
        private static string GetRegKey(EnSysFolderType type)
        {
            string regKey = null;
            switch (type)
            {
                case EnSysFolderType.Desktop: regKey = "Desktop"; break;
                case EnSysFolderType.Favorites: regKey = "Favorites"; break;
                case EnSysFolderType.Recent: regKey = "Recent"; break;
                case EnSysFolderType.Programe: regKey = "Programs"; break;
                case EnSysFolderType.Sendto: regKey = "Sendto"; break;
                case EnSysFolderType.Cookies: regKey = "Cookies"; break;
                case EnSysFolderType.Startup: regKey = "Startup"; break;
                default: throw new NotSupportedException("UnSupported system folder type.");
            }
            return regKey;
        }
    }
}
