using Microsoft.Win32;

namespace EVMETOR.UpgradeTool
{
    /// <summary>
    /// 注册表操作
    /// </summary>
    public static class SIRegHelper
    {
        /// <summary>
        /// 写入字符串值，键不存在时创建
        /// </summary>
        /// <param name="keyPath">以根键名开头的完整键路径，如HKEY_LOCAL_MACHINE\SOFTWARE\EVMETOR\WMS</param>
        /// <param name="name">值名</param>
        /// <param name="value">值</param>
        public static void SetRegistryKey(string keyPath, string name, string value)
        {
            Registry.SetValue(keyPath, name, value);
        }
    }
}
