/*
 * Holds the data shared across an upgrade: the two speed modes, a settings holder for one site, a
 * class of constants and appSettings values, and the callback delegate shapes. The SiteConfigInfo
 * constructor gives every field a starting value, so its string properties begin empty, not null.
 * The StrContants static fields are read when the class is first used. The keys
 * MainBusinessSystemZipFile, AppCode, ProductID, ProductName, Version and RegPath must therefore
 * exist, or the type initializer throws. On 64-bit Windows, Reg_Path replaces every case-sensitive
 * "EVMETOR" in RegPath: "SOFTWARE\EVMETOR\X" becomes "SOFTWARE\WOW6432Node\EVMETOR\X".
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Security.Cryptography;
using System.Windows.Forms;
using Application = System.Windows.Forms.Application;
using EVMETOR.UpgradeTool;
using System.IO;
using Microsoft.Win32;
using System.Timers;
using System.ServiceProcess;
using System.Data.SqlClient;
using EVMETOR.UpgradeTool.Common;
using Microsoft.Web.Administration;
using System.DirectoryServices;
using System.Web.Configuration;
using System.Web;
using Ionic.Zip;
using System.Web.Security;
using System.Data.Sql;
using System.Net.Sockets;
using System.Data.SqlTypes;

namespace EVMETOR.UpgradeTool
{
    /// <summary>
    /// type of upgrade procedure
    /// </summary>
    public enum UpgradeMode
    {
        HIGHT_SPEED,//快速升级模式
        NORMAL_SPEED//标准升级模式
    }

    /// <summary>
    /// site config info
    /// </summary>
    public class SiteConfigInfo
    {
        /// <summary>
        /// 升级开关(true,升级;false,不升级)
        /// </summary>
        private bool _upgradeEnable;

        /// <summary>
        /// Set to true by the constructor, so a new site is marked for upgrade unless a caller
        /// clears it.
        /// </summary>
        public bool upgradeEnable
        {
            get { return _upgradeEnable; }
            set { _upgradeEnable = value; }
        }

        /// <summary>
        /// 客户名
        /// </summary>
        private string _custName;

        public string custName
        {
            get { return _custName; }
            set { _custName = value; }
        }

        /// <summary>
        /// 安装地址(服务器端物理路径)
        /// </summary>
        private string _strInstallPath;

        public string strInstallPath
        {
            get { return _strInstallPath; }
            set { _strInstallPath = value; }
        }

        /// <summary>
        /// 数据库名
        /// </summary>
        private string _databaseName;

        public string databaseName
        {
            get { return _databaseName; }
            set { _databaseName = value; }
        }

        /// <summary>
        /// 数据库连接字符串
        /// </summary>
        private string _connectionString;

        public string connectionString
        {
            get { return _connectionString; }
            set { _connectionString = value; }
        }

        /// <summary>
        /// 初始化升级站点属性
        /// 升级速度模式为标准速度模式
        /// 启用标志为启用
        /// 客户名称为空
        /// 安装目录为空
        /// 无数据库名称
        /// 没有数据库连接字符串
        /// 升级完成标志,默认为false
        /// 升级前自检通过标志,默认为true
        /// 升级后自检通过标志,默认为true
        /// 版本号默认为空
        /// </summary>
        public SiteConfigInfo()
        {
            // Strings start as empty strings, so string methods can be called on them until a
            // caller assigns null.
            strInstallPath = string.Empty;
            custName = string.Empty;
            databaseName = string.Empty;
            connectionString = string.Empty;
            upgradeEnable = true;
            // A new site uses the standard mode unless a caller switches it to HIGHT_SPEED.
            upgradeModel = UpgradeMode.NORMAL_SPEED;
            finishedUpgrade = false;
            // Both self-check flags start true and finishedUpgrade starts false, so the check
            // flags stay true unless some code sets them false.
            upgradeAutoCheckSuccess = true;
            upgradeSuccess = true;
            // The version starts empty and restartExe starts false.
            Ver = "";
            restartExe = false;
        }


        /// <summary>
        /// 升级模式
        /// </summary>
        private UpgradeMode _upgradeModel;

        public UpgradeMode upgradeModel
        {
            get { return _upgradeModel; }
            set { _upgradeModel = value; }
        }

        /// <summary>
        /// 升级完成标志
        /// </summary>
        private bool _finishedUpgrade;

        public bool finishedUpgrade
        {
            get { return _finishedUpgrade; }
            set { _finishedUpgrade = value; }
        }

        /// <summary>
        /// 升级前自检通过标志
        /// </summary>
        private bool _upgradeAutoCheckSuccess;

        public bool upgradeAutoCheckSuccess
        {
            get { return _upgradeAutoCheckSuccess; }
            set { _upgradeAutoCheckSuccess = value; }
        }

        /// <summary>
        /// 升级后自检通过标志
        /// </summary>
        private bool _upgradeSuccess;

        public bool upgradeSuccess
        {
            get { return _upgradeSuccess; }
            set { _upgradeSuccess = value; }
        }
        private string _Ver;

        public string Ver
        {
            get { return _Ver; }
            set { _Ver = value; }
        }
        private bool _restartExe;

        public bool restartExe
        {
            get { return _restartExe; }
            set { _restartExe = value; }
        }
    }

    /// <summary>
    /// 所有用到的常量
    /// </summary>
    public class StrContants
    {
        /// <summary>
        /// The path is picked once when the type is initialized. On a 64-bit OS it points into
        /// Wow6432Node, the registry view that holds 32-bit programs' entries. It starts with the
        /// hive name and ends with a backslash, so a subkey name can be added directly.
        /// </summary>
        public static string RegTable_UninstallPath = Environment.Is64BitOperatingSystem ? @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\" : @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        /// <summary>
        /// Ends with a backslash, so a service name can be added directly to reach that service's
        /// key.
        /// </summary>
        public const string WINDOWSERVICE_REG_ROOT = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\services\";
         /// <summary>
         /// {0} is the placeholder inside the site brackets and must be filled with string.Format;
         /// the \r\n pairs break the message over three lines.
         /// </summary>
         public const string UPGRADE_FAIL_MSG = "经升级程序自检，\r\n站点【{0}】可能升级失败，\r\n建议在升级完成后进行必要的人工自检，如果发现确实存在问题，建议重新升级！";
         /// <summary>
         /// {0} takes the version to show.
         /// </summary>
         public const string UPGRADE_FINISH_MSG = "升级完成!当前版本为:{0}";

        /// <summary>
        /// Entries are upper case, and List.Contains compares with ordinal, case-sensitive
        /// equality, so a file name must be upper-cased before it is looked up here.
        /// </summary>
        public static List<string> ESHOP5_DLL_LIST = new List<string>() { 
            "EVMETOR.ESHOP5.APPLICATION.DLL",
            "EVMETOR.ESHOP5.WEBAPI.DLL",
            "EVMETOR.ESHOP5.WEB.DLL",
            "EVMETOR.ISHOP4.ESHOP4.DLL",
            "EVMETOR.ISHOP4.BLL.DLL",
            "EVMETOR.ISHOP4.WEBSERVICE.DLL",
            "EVMETOR.ESHOP5.COMMON.DLL"};
        /// <summary>
        /// The zip name from appSettings is cut at its first dot: both "Main.zip" and "Main.v2.zip"
        /// give the folder StartupPath\Main.
        /// </summary>
        public static string ZIP_EXTRACT_POSITION = Path.Combine(Application.StartupPath, ConfigurationManager.AppSettings["MainBusinessSystemZipFile"].ToString().Split('.')[0]);
        //全局设置初始化
        public static string APP_CODE = ConfigurationManager.AppSettings["AppCode"].ToString();
        /// <summary>
        /// These values are read once, on first use of the class, so later edits to the config file
        /// are not seen while the tool runs.
        /// </summary>
        public static string PRODUCT_ID = ConfigurationManager.AppSettings["ProductID"].ToString();
        public static string PRODUCT_NAME = ConfigurationManager.AppSettings["ProductName"].ToString();
        public static string CURRENT_V = ConfigurationManager.AppSettings["Version"].ToString();
        /// <summary>
        /// 注册表路径
        /// </summary>
        public static string Reg_Path = Environment.Is64BitOperatingSystem ? ConfigurationManager.AppSettings["RegPath"].ToString().Replace("EVMETOR", @"WOW6432Node\EVMETOR") : ConfigurationManager.AppSettings["RegPath"].ToString();

        public const string PATCH_SQL = "PatchSQL";
        public const string COPY_MSG = "激活窗体后,按Ctrl+c即可复制该信息到剪贴板.";
        /// <summary>
        /// Raises the current database's compatibility level only when it is below 90. It sets 100
        /// when the server's major version, taken from the first two characters of ProductVersion,
        /// is 10 or more, and 90 otherwise. For "11.0.2100.60" the two characters give 11, so the
        /// level is 100; for "9.00.1399.06" they give "9.", which converts to 9, so the level is
        /// 90.
        /// </summary>
        public const string DB_COMPATIBLE_SETTING_SQL = @"DECLARE @DB_NAME VARCHAR(30),@SQL VARCHAR(200)
                            SELECT @DB_NAME = db_name()
                            IF (SELECT CONVERT(INT,compatibility_level) FROM sys.databases WHERE name = @DB_NAME) < 90
                            BEGIN
                              IF (SELECT CONVERT(NUMERIC(8,4),LEFT(CONVERT(VARCHAR(20),SERVERPROPERTY('ProductVersion')),2))) >= 10
                              BEGIN
                                SELECT @SQL = 'ALTER DATABASE [' + @DB_NAME + '] SET COMPATIBILITY_LEVEL = 100'
                              END
                              ELSE
                              BEGIN
                                SELECT @SQL = 'ALTER DATABASE [' + @DB_NAME + '] SET COMPATIBILITY_LEVEL = 90'
                              END
                              EXEC(@SQL)
                            END";       

    }


    #region 所有回调函数
    /// <summary>
    /// Declared at namespace level with no modifier, so these delegate types are internal: usable
    /// anywhere in this assembly but not outside it.
    /// </summary>
    delegate void SetLoggerValueCallback(string text, bool isAppend);
    delegate void SetSpeedStatusCallback(bool visible);
    delegate void SetStatusValueCallback(string status);
    /// <summary>
    /// Returns DialogResult, so the caller learns which button the user pressed.
    /// </summary>
    delegate DialogResult MessageBoxShow(string msg);
    delegate void InitProcessBarValueCallback(int max);
    /// <summary>
    /// 回调  升级百分比
    /// </summary>
    /// <param name="percent"></param>
    delegate void SetPorcessBarPercentValueCallback(string percent);
    delegate void SetProcessBarValueCallback(int step);

    #endregion
}
