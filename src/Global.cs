/*
 * Static helpers for the upgrade tool. They cover: settings loaded into shared static fields,
 * connection-string encoding, Windows service install/start/stop, IIS application pools and
 * virtual directories, SQL Server version detection from the registry, INI file access, DES text
 * encryption, a locked append-only log, shortcuts and recursive directory copy. SqlCmdTimeout is
 * filled by InitAppInfo, S_CONN_ENC picks the connection-string scheme, and _lock serializes
 * Write. The IIS helpers branch on GetIISVersion between Microsoft.Web.Administration (major
 * version 7 or higher) and the ADSI metabase path. Service setup runs InstallService, then
 * UnInstallService, installService, InstallWinService and finally StartService.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Configuration.Install;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.Web.Administration;
using System.DirectoryServices;

namespace EVMETOR.UpgradeTool
{
    /// <summary>
    /// 公共类
    /// </summary>
    public static class Global
    {


        /// <summary>
        /// 命令行超时时间
        /// </summary>
        public static int SqlCmdTimeout = 360;

        /// <summary>
        /// 连接串加密key
        /// </summary>
        private const string M1 = "M1_KEY_PLACEHOLDER";

        /// <summary>
        /// 连接串加密key
        /// </summary>
        private const string M2 = "M2_KEY_PLACEHOLDER";

        /// <summary>
        ///定义IIS状态 
        ///true为停止 false为启动
        /// </summary>
        public static bool IISStoped = false;

        /// <summary>
        /// 文件过滤
        /// </summary>
        static string _filterFiles = string.Empty;

        public static List<SiteConfigInfo> sitesConfig = new List<SiteConfigInfo>();

        /// <summary>
        /// 连接串是否加密
        /// </summary>
        public static bool S_CONN_ENC = false;

        /// <summary>
        /// 检查文件名
        /// </summary>
        private const string CHECK_FILE = "eshopEN.ini";

        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        private static extern long WritePrivateProfileString(string strSection, string strKey, string strVal, string strFilePath);

        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(string strSection, string strKey,
                            string strDef, StringBuilder retVal, int intSize, string strfilePath);

        /// <summary>
        /// Must run before anything reads SqlCmdTimeout or the file filter, because both are only
        /// copied from app settings here.
        /// </summary>
        public static void InitAppInfo()
        {
            // A missing FilterFiles setting leaves the filter null rather than empty.
            _filterFiles = ConfigurationManager.AppSettings["FilterFiles"];

            string str = ConfigurationManager.AppSettings["SqlCmdTimeout"];
            // The default of 360 is kept unless the setting is present, non-blank and a valid
            // integer. For example, "600" sets 600, while "abc" or "  " keeps 360.
            if (str != null && (!string.IsNullOrEmpty(str.Trim())))
            {
                int timeout;
                if (int.TryParse(str.Trim(), out timeout))
                {
                    Global.SqlCmdTimeout = timeout;
                }
            }
        }

        /// <summary>
        /// 将字符串进行base64
        /// </summary>
        /// <param name="strValues"></param>
        /// <returns></returns>
        public static string Base64String(string strValues)
        {
            // Bytes are taken with the ASCII encoding, so any non-ASCII character becomes '?'
            // before Base64 and does not come back unchanged in GetWebConnDescStr.
            byte[] bt = Encoding.ASCII.GetBytes(strValues);
            string strTemp = Convert.ToBase64String(bt);
            return strTemp;
        }

        /// <summary>
        /// 返回字符串.
        /// </summary>
        /// <param name="connStr"></param>
        /// <returns></returns>
        public static string GetWebConnEncStr(string connStr)
        {
            // S_CONN_ENC must hold the same value here as when GetWebConnDescStr later decodes the
            // result, since the two branches produce different formats.
            if (S_CONN_ENC == true)
            {
                System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                try
                {
                    // JSON serialization wraps the text in quotes and escapes special characters.
                    // GetWebConnDescStr undoes this with Deserialize<string> after both
                    // decryptions.
                    string str = serializer.Serialize(connStr);
                    // Encrypts with M1 first and then encrypts that Base64 output again with M2.
                    // Decoding must therefore remove M2 first and M1 second.
                    return Global.DESEncrypt(Global.DESEncrypt(str, M1), M2);
                }
                catch
                {
                    // A serialization failure is turned into an empty string, so callers see ""
                    // instead of an exception. DESEncrypt also returns "" on its own failures.
                    return "";
                }
            }
            else
            {
                return Base64String(connStr);
            }
        }



        /// <summary>
        /// Reverses GetWebConnEncStr. Unlike the encoder, the encrypted branch logs and throws on
        /// failure instead of returning an empty string.
        /// </summary>
        public static string GetWebConnDescStr(string connStr)
        {
            if (S_CONN_ENC == true)
            {
                try
                {
                    System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                    // If either DESDecrypt call fails it returns "", and Deserialize of that input
                    // fails in turn, which lands in the catch below.
                    return serializer.Deserialize<string>(Global.DESDecrypt(Global.DESDecrypt(connStr, M2), M1));
                }
                catch
                {
                    Write("解析连接串失败...");
                    throw new Exception("解析连接串失败！");
                }
            }
            else
            {
                // Decodes with the system default code page, whereas the encoder used ASCII. The
                // round trip is exact only for ASCII text.
                return System.Text.Encoding.Default.GetString(Convert.FromBase64String(connStr));
            }
        }
        /// <summary>
        /// 返回指定文件的MD5码
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string GetMD5HashFromFile(string fileName)
        {
            // Returns the hash as 32 lowercase hex characters. Any failure, such as a missing or
            // locked file, gives "" instead of an exception.
            try
            {
                System.IO.FileStream file = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                byte[] retVal = md5.ComputeHash(file);
                file.Close();

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    // The "x2" format writes each byte as two lowercase hex digits with a leading
                    // zero, so the string length is always twice the hash length.
                    sb.Append(retVal[i].ToString("x2"));
                }
                return sb.ToString();
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// 版本比较，如果新版本高于现有版本，则返回TRUE，否则返回FALSE
        /// </summary>
        /// <param name="oldVersion"></param>
        /// <param name="newVersion"></param>
        /// <returns></returns>
        public static bool CompareVersion(string oldVersion, string newVersion)
        {
            // Compares dot-separated integer parts from left to right, for as many parts as the
            // new version has. Missing old parts count as 0, and the first unequal part decides.
            // For example, old "1.2.3" and new "1.3" gives true at the second part. Old "1.2" and
            // new "1.2.0" gives false because all parts are equal. Extra old parts such as "1.2.3"
            // against "1.2" are never looked at, so the result is false. Any non-numeric part
            // throws inside the try, and the method returns false.
            try
            {
                string[] s = newVersion.Split('.');
                string[] old_s = oldVersion.Split('.');

                bool flag = false;
                for (int i = 0; i < s.Length; i++)
                {
                    int v = int.Parse(s[i]);
                    int ov = i < old_s.Length ? int.Parse(old_s[i]) : 0;

                    if (v < ov)
                    {
                        flag = false;
                        break;
                    }
                    else if (v > ov)
                    {
                        flag = true;
                        break;
                    }
                }

                return flag;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 服务是否已经安装
        /// </summary>
        /// <param name="serviceName"></param>
        /// <returns></returns>
        public static bool ServiceIsExisted(string serviceName)
        {
            // Matches only the service key name, case-insensitively through ToUpper, and not the
            // display name.
            ServiceController[] services = ServiceController.GetServices();

            foreach (ServiceController s in services)
            {
                if (s.ServiceName.ToUpper().Equals(serviceName.ToUpper()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 启动服务
        /// </summary>
        /// <param name="serviceName">服务名称</param>
        public static void StartService(string serviceName)
        {
            // Does nothing if the service is not installed, is already running or is start
            // pending. Otherwise it calls Start and polls the status once a second, about 60 times
            // in all. If the service is still not Running after the last try, it throws.
            if (Global.ServiceIsExisted(serviceName))
            {
                ServiceController service = new ServiceController(serviceName);
                if (service.Status != ServiceControllerStatus.Running && service.Status != ServiceControllerStatus.StartPending)
                {
                    service.Start();
                    for (int i = 0; i < 60; i++)
                    {
                        // Refresh is needed because ServiceController caches Status. Without it
                        // the loop would keep seeing the status from before Start.
                        service.Refresh();
                        System.Threading.Thread.Sleep(1000);
                        if (service.Status == ServiceControllerStatus.Running)
                        {
                            break;
                        }
                        else
                        {
                            if (i == 59)
                            {
                                throw new Exception("服务启动失败，处理超时！");
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 停止服务
        /// </summary>
        /// <param name="serviceName">服务名称</param>
        public static void StopService(string serviceName)
        {
            // Acts only when the current status is exactly Running. Paused, pending or already
            // stopped services are left alone. After Stop it polls like StartService and throws
            // after about 60 seconds if the service has not reached Stopped.
            if (Global.ServiceIsExisted(serviceName))
            {
                ServiceController service = new ServiceController(serviceName);
                if (service.Status == ServiceControllerStatus.Running)
                {
                    service.Stop();
                    for (int i = 0; i < 60; i++)
                    {
                        service.Refresh();
                        System.Threading.Thread.Sleep(1000);
                        if (service.Status == ServiceControllerStatus.Stopped)
                        {
                            break;
                        }
                        else
                        {
                            if (i == 59)
                            {
                                throw new Exception("服务停止失败，处理超时！");
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// 安装服务
        /// </summary>
        /// <param name="stateSaver"></param>
        /// <param name="filePath">文件路径</param>
        /// <param name="serName">服务名</param>
        public static void InstallService(IDictionary stateSaver, string filePath, string serName)
        {
            // Always removes any existing registration first, so the service is reinstalled from
            // filePath. The two-second pause gives the service control manager time to drop the
            // old entry before the install below checks for it.
            UnInstallService(stateSaver, filePath, serName);
            System.Threading.Thread.Sleep(2000);
            installService(stateSaver, filePath, serName);
        }
        /// <summary>
        /// 安装服务
        /// </summary>
        /// <param name="stateSaver"></param>
        /// <param name="filePath">文件路径</param>
        /// <param name="serviceName">服务名</param>
        private static void installService(IDictionary stateSaver, string filePath, string serviceName)
        {
            // If the service is still registered, it is only started and not reinstalled. Any
            // exception during the check or the start falls back to a full InstallWinService.
            try
            {
                if (!ServiceIsExisted(serviceName))
                {
                    InstallWinService(stateSaver, filePath, serviceName);
                }
                else
                {
                    ServiceController service = new ServiceController(serviceName);
                    if (service != null)
                    {

                        if (service.Status != ServiceControllerStatus.Running && service.Status != ServiceControllerStatus.StartPending)
                        {
                            // The status was Stopped or similar just before this Start.
                            // StartService then re-reads the status and polls only if the service
                            // has not yet reached Running or StartPending.
                            service.Start();
                            StartService(serviceName);
                        }

                    }

                }
            }
            catch (Exception)
            {
                InstallWinService(stateSaver, filePath, serviceName);
            }
        }
        /// <summary>
        /// 安装windows服务
        /// </summary>
        /// <param name="stateSaver"></param>
        /// <param name="filePath"></param>
        /// <param name="serviceName"></param>
        private static void InstallWinService(IDictionary stateSaver, string filePath, string serviceName)
        {
            // Installs and commits the service installers found in the assembly at filePath,
            // sharing stateSaver between the two steps. It then waits three seconds so the new
            // registration is visible before starting the service.
            using (AssemblyInstaller Installer = new AssemblyInstaller(filePath, null))
            {
                Installer.UseNewContext = true;
                Installer.Path = filePath;
                Installer.Install(stateSaver);
                Installer.Commit(stateSaver);
            }
            System.Threading.Thread.Sleep(3000);
            ServiceController service = new ServiceController(serviceName);
            // Start throws if the service name given here does not match the name the assembly's
            // installer registered.
            service.Start();
            Global.StartService(serviceName);

        }



        /// <summary>
        /// 卸载服务
        /// </summary>
        /// <param name="serviceName">服务名称</param>
        /// <param name="filePath">服务文件路径</param>
        public static void UnInstallService(IDictionary stateSaver, string filePath, string serviceName)
        {
            // Does nothing when the service is not registered. Installer failures are rethrown as
            // a new exception that carries the original message.
            try
            {
                if (ServiceIsExisted(serviceName))
                {
                    using (AssemblyInstaller installer = new AssemblyInstaller())
                    {
                        installer.UseNewContext = true;
                        installer.Path = filePath;
                        installer.Uninstall(stateSaver);
                        installer.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("御载服务失败\n" + ex.Message);
            }
        }
        /// <summary>
        /// 启动应用程序池(IIS6、7)
        /// </summary>
        /// <param name="name"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public static bool StartApplicationPool(string name, ref string error)
        {
            // Returns false with error set when the pool cannot be found, fails to start or any
            // exception occurs. The caller should pass error in empty, because a non-empty
            // incoming value also makes the final check return false.
            try
            {

                // GetIISVersion reads the registry, and any failure there is caught below and
                // reported through error.
                if (Global.GetIISVersion() >= 7)
                {
                    ServerManager manager = new ServerManager();
                    ApplicationPool appPools = manager.ApplicationPools[name];
                    if (appPools == null)
                    {
                        error = string.Format("无法获取到应用程序池{0}!", name);
                        return false;
                    }
                    // On IIS 7 or later, a pool counts as started when Start reports either
                    // Starting or Started.
                    ObjectState status = appPools.Start();
                    if (status != ObjectState.Starting && status != ObjectState.Started)
                    {
                        error = string.Format("无法启动应用程序池{0}!", name);
                    }

                }
                else
                {
                    // On older IIS the pool is found by name among the metabase AppPools children.
                    // If no child matches, the loop ends without setting error, and the method
                    // returns true.
                    DirectoryEntry W3SVC = new DirectoryEntry("IIS://localhost/W3SVC/AppPools");
                    foreach (DirectoryEntry CurPool in W3SVC.Children)
                    {
                        if (CurPool.Name == name)
                        {
                            CurPool.Invoke("Start", null);
                            W3SVC.CommitChanges();
                            W3SVC.Close();
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }
            // Only reached by the IIS 7 branch or an unmatched pre-7 pool. It turns an error set
            // in the IIS 7 branch into a false return.
            if (!string.IsNullOrEmpty(error))
                return false;

            return true;
        }


        /// <summary>
        /// 设置32或64位支持
        /// </summary>
        /// <param name="poolName"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public static bool SetAppPool32BitOr64Bit(string poolName, bool is32Bit, ref string error)
        {
            // Sets whether the pool runs 32-bit worker processes on 64-bit Windows. On IIS 7 or
            // later a missing pool gives false. On older IIS a pool name that matches nothing
            // still returns true with nothing changed.
            try
            {
                if (Global.GetIISVersion() >= 7)
                {
                    ServerManager manager = new ServerManager();
                    ApplicationPool appPools = manager.ApplicationPools[poolName];
                    if (appPools == null)
                    {
                        error = string.Format("无法获取到应用程序池{0}!", poolName);
                        return false;
                    }
                    appPools.Enable32BitAppOnWin64 = is32Bit;
                    // Nothing set on the ServerManager objects reaches the IIS configuration until
                    // CommitChanges is called.
                    manager.CommitChanges();
                }
                else
                {
                    DirectoryEntry W3SVC = new DirectoryEntry("IIS://localhost/W3SVC/AppPools");
                    foreach (DirectoryEntry CurPool in W3SVC.Children)
                    {
                        if (CurPool.Name == poolName)
                        {
                            CurPool.Properties["Enable32BitAppOnWin64"].Value = is32Bit;
                            W3SVC.CommitChanges();
                            W3SVC.Close();
                            return true;
                        }
                    }

                }
                return true;

            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 停止应用程序池(IIS6、7)
        /// </summary>
        /// <param name="name"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public static bool StopApplicationPool(string name, ref string error)
        {
            // Mirrors StartApplicationPool, including the rule that error must come in empty. On
            // IIS 7 or later, Stop is called only when the pool is not already Stopping or
            // Stopped, so stopping a stopped pool succeeds.
            try
            {

                if (Global.GetIISVersion() >= 7)
                {

                    ServerManager manager = new ServerManager();
                    ApplicationPool appPools = manager.ApplicationPools[name];
                    if (appPools == null)
                    {
                        error = string.Format("无法获取到应用程序池{0}!", name);
                        return false;
                    }
                    ObjectState status = appPools.State;
                    if (status != ObjectState.Stopping && status != ObjectState.Stopped)
                        status = appPools.Stop();

                    // status now holds either the earlier state or the state returned by Stop.
                    // Anything other than Stopping or Stopped is reported as a failure.
                    if (status != ObjectState.Stopping && status != ObjectState.Stopped)
                    {
                        error = string.Format("无法停止应用程序池{0}!", name);
                    }

                }
                else
                {
                    DirectoryEntry W3SVC = new DirectoryEntry("IIS://localhost/W3SVC/AppPools");
                    foreach (DirectoryEntry CurPool in W3SVC.Children)
                    {
                        if (CurPool.Name == name)
                        {
                            CurPool.Invoke("Stop", null);
                            W3SVC.CommitChanges();
                            W3SVC.Close();
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }
            if (!string.IsNullOrEmpty(error))
                return false;

            return true;
        }

        /// <summary>
        /// Reads MajorVersion under the W3SVC Parameters key. If the key or value is missing, the
        /// null or the cast throws, and the IIS helpers above catch that through their try blocks.
        /// </summary>
        private static int GetIISVersion()
        {
            RegistryKey tempRegistryKey = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\W3SVC\\Parameters");
            int iisMajorVer = (int)tempRegistryKey.GetValue("MajorVersion");

            return iisMajorVer;
        }

        /// <summary>
        /// 获取应用程序池名称
        /// </summary>
        /// <param name="webSiteName"></param>
        /// <param name="appName"></param>
        /// <param name="installPath"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public static string GetAppPoolName(string webSiteName, string appName, string installPath, ref string error)
        {
            // Returns the pool of the application appName under webSiteName, or string.Empty if
            // nothing matches or an error occurs. Errors are also written into error.
            string poolName = string.Empty;
            try
            {
                if (Global.GetIISVersion() >= 7)
                {
                    ServerManager serverManager = new ServerManager();
                    foreach (Site site in serverManager.Sites)
                    {
                        // Site names are compared case-insensitively. Only the webSiteName
                        // argument is trimmed.
                        if (site.Name.ToLower().Equals(webSiteName.Trim().ToLower()))
                        {
                            Microsoft.Web.Administration.Application app = site.Applications["/" + appName];
                            if (app == null)
                            {
                                error = string.Format("无法找到站点{0}", appName);
                                // A site without the application sets error but keeps searching. A
                                // later match still returns a pool name, with error left set.
                                continue;
                            }
                            VirtualDirectoryCollection vds = app.VirtualDirectories;
                            // The application counts only if its first virtual directory's
                            // physical path contains installPath, compared case-insensitively. For
                            // example, installPath "D:\App" matches "d:\app\web".
                            if (vds.Count > 0 && vds[0].PhysicalPath.ToLower().IndexOf(installPath.ToLower()) != -1)
                            {
                                poolName = app.ApplicationPoolName;
                                return poolName;
                            }
                        }
                    }
                }
                else
                {
                    // The pre-7 branch ignores webSiteName and installPath. It looks through every
                    // web server's ROOT for a child named appName, and because the loop never
                    // stops early, the last match wins.
                    DirectoryEntry W3SVC = new DirectoryEntry("IIS://localhost/W3SVC");
                    foreach (DirectoryEntry Site in W3SVC.Children)
                    {
                        if (Site.SchemaClassName == "IIsWebServer")
                        {
                            DirectoryEntries DIRS = Site.Children;//IIS://localhost/W3SVC/1/Root的所有虚拟目录
                            if (DIRS == null) return poolName;
                            DirectoryEntry RootDir = DIRS.Find("ROOT");//1/Root
                            if (RootDir != null)
                            {
                                DirectoryEntries DIRS2 = RootDir.Children;
                                DirectoryEntry TheDir = DIRS2.Find(appName);
                                if (TheDir != null)
                                {
                                    poolName = TheDir.Properties["AppPoolId"].Value.ToString();//找到服务虚拟目录所在应用程序池
                                }
                            }
                        }
                    }
                }
                return poolName;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return string.Empty;
            }
        }
        /// <summary>
        /// 创建虚拟目录及其应用程序池
        /// </summary>
        /// <param name="website"></param>
        /// <param name="virDirName"></param>
        /// <param name="pathToRoot"></param>
        /// <param name="poolFrameworkVer"></param>
        public static void CreateNewVirtualDir(string website, string virDirName, string pathToRoot, string poolFrameworkVer)
        {
            try
            {
                ServerManager manager = new ServerManager();
                // The application is added with virDirName as its path and pathToRoot as its
                // physical folder. It is then fetched again to get the Application object whose
                // pool is set below.
                manager.Sites[website].Applications.Add("/" + virDirName, pathToRoot);
                Microsoft.Web.Administration.Application app = manager.Sites[website].Applications["/" + virDirName];
                //获取或创建应用程序池
                ApplicationPool defaultAppPool = manager.ApplicationPools[virDirName];
                if (defaultAppPool == null)
                {
                    manager.ApplicationPools.Add(virDirName);
                    defaultAppPool = manager.ApplicationPools[virDirName];
                }
                defaultAppPool.Name = virDirName;

                defaultAppPool.ManagedRuntimeVersion = poolFrameworkVer;
                defaultAppPool.ManagedPipelineMode = ManagedPipelineMode.Integrated;
                defaultAppPool.ProcessModel.IdentityType = ProcessModelIdentityType.LocalSystem;
                defaultAppPool.Enable32BitAppOnWin64 = true;
                app.ApplicationPoolName = virDirName;

                manager.CommitChanges();
                // The pause comes after CommitChanges so the pool exists in the live configuration
                // before Recycle is called on it.
                System.Threading.Thread.Sleep(2000);

                defaultAppPool.Recycle();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 配置服务
        /// </summary>
        /// <param name="serviceName">服务名</param>
        /// <param name="descrption">服务描述</param>
        /// <param name="assemblyPath">解决方案工程编译生成的程序集(dll\exe)在电脑上的绝对路径</param>
        /// <param name="param">传到onstart方法中的参数，在servie工程中该参数根据实际情况确定用不用或是否存在</param>
        /// <param name="install">true：安装，false：卸载</param>
        public static void ConfigService(string serviceName, string descrption, string assemblyPath, string param, bool install)
        {
            //安装程序 
            TransactedInstaller transactedInstall = new TransactedInstaller();

            //处理进程   
            ServiceProcessInstaller processInstall = new ServiceProcessInstaller();
            // The service process runs under the LocalService account. StartType Automatic and the
            // MSSQLSERVER dependency below mean Windows starts it only after that SQL Server
            // service.
            processInstall.Account = ServiceAccount.LocalService;
            transactedInstall.Installers.Add(processInstall);

            //服务  
            ServiceInstaller serviceInstall = new ServiceInstaller();
            serviceInstall.DisplayName = serviceName;
            serviceInstall.ServiceName = serviceName;
            serviceInstall.StartType = ServiceStartMode.Automatic;
            serviceInstall.ServicesDependedOn = new string[] { "MSSQLSERVER" };
            transactedInstall.Installers.Add(serviceInstall);

            //环境信息
            transactedInstall.Context = new InstallContext();
            // The assemblypath context parameter becomes the registered service command line. It
            // holds the quoted executable path plus /name and /data arguments. param is appended
            // without quotes, so it must not contain spaces unless it is already quoted.
            transactedInstall.Context.Parameters["assemblypath"] = "\"" + assemblyPath + "\" /name=\"" + serviceName + "\" /data=" + param;

            //按照路径assemblyPath安装服务，并传入参数
            if (install)
            {
                // Installation runs as a transaction: if any added installer fails, the installers
                // already run are rolled back.
                transactedInstall.Install(new Hashtable());
            }
            else
            {
                transactedInstall.Uninstall(null);
            }
        }
        /// <summary>
        /// 获取服务状态
        /// </summary>
        /// <param name="serviceName"></param>
        /// <returns></returns>
        public static ServiceControllerStatus GetServiceStatus(string serviceName)
        {
            // Throws if no service with this name exists once Status is read. Call
            // ServiceIsExisted first to avoid that.
            ServiceController service = new ServiceController(serviceName);
            return service.Status;
        }

        /// <summary>
        /// 获取当前SQLServer的版本
        /// </summary>
        /// <returns></returns>
        public static int GetSqlServerVersion()
        {
            //2000                    *.*.194
            //2005    版本号9.0       
            //2008    版本号10.0      
            //2008 R2 版本号10.50.*.*    
            //2012    版本号11.0.*.*
            //2014    版本号12.0.*.*
            //2016    版本号13.0.*.*

            try
            {
                // Returns the highest SQL Server major version found in the registry: the text
                // before the first dot, parsed as an integer. It returns -1 when SQL Server
                // registry data is missing or any step throws. A version string whose first part
                // is not numeric gives 0.
                string sqlVerString = string.Empty;
                string sqlEditype = string.Empty;
                string strInstance = string.Empty;

                RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server");
                if (rk == null)
                {
                    return -1;
                }
                // If the InstalledInstances value is absent, the cast gives null and the Length
                // check throws, so the catch returns -1. An empty list falls back to the legacy
                // registry layout.
                string[] allInst = (string[])rk.GetValue("InstalledInstances");
                if (allInst.Length == 0)
                {
                    GetSqlServer2000Info(ref sqlVerString, ref sqlEditype);
                }
                else
                {
                    for (int i = 0; i < allInst.Length; i++)
                    {
                        #region 获取Sql版本号
                        // Each instance name maps under Instance Names\SQL to an instance ID. That
                        // ID's Setup subkey holds the Version and Edition strings.
                        RegistryKey rk2 = rk.OpenSubKey(@"Instance Names\SQL");
                        if (rk2 != null)
                        {
                            object obj = rk2.GetValue(allInst[i]);
                            if (obj == null)
                            {
                                continue;
                            }
                            strInstance = obj.ToString();
                            if (!string.IsNullOrEmpty(strInstance))
                            {
                                RegistryKey rk3 = rk.OpenSubKey(string.Format(@"{0}\Setup", strInstance));
                                if (rk3 != null)
                                {
                                    string tempsqlVerString = rk3.GetValue("Version").ToString();
                                    string tempsqlEditype = rk3.GetValue("Edition").ToString();

                                    if (!string.IsNullOrEmpty(sqlVerString))
                                    {
                                        // Versions are compared as strings, character by
                                        // character. For example, "11.0.2100.60" beats
                                        // "10.50.1600.1" because '1' equals '1' and then '1' is
                                        // greater than '0'.
                                        if (string.Compare(tempsqlVerString, sqlVerString) > 0)
                                        {
                                            sqlVerString = tempsqlVerString;
                                            sqlEditype = tempsqlEditype;
                                        }
                                    }
                                    else
                                    {
                                        sqlVerString = tempsqlVerString;
                                        sqlEditype = tempsqlEditype;
                                    }

                                }

                            }
                        }
                        else
                        {
                            GetSqlServer2000Info(ref sqlVerString, ref sqlEditype);

                        }
                        #endregion
                    }
                }

                if (!string.IsNullOrEmpty(sqlVerString))
                {
                    // For "12.0.2000.8" the split gives "12", which is returned as 12.
                    string versionPrefix = sqlVerString.Split('.')[0];
                    int versionPrefixInt;
                    int.TryParse(versionPrefix, out versionPrefixInt);
                    return versionPrefixInt;
                }

                return -1;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Reads the legacy MSSQLServer registry layout. It fills version and edition only when
        /// CurrentVersion compares greater than "8.0" as a string, and otherwise leaves both ref
        /// values unchanged.
        /// </summary>
        private static void GetSqlServer2000Info(ref string version, ref string edition)
        {
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\MSSQLServer\MSSQLServer\CurrentVersion");
            if (rk != null)
            {
                object objVer = rk.GetValue("CurrentVersion");
                if (objVer != null)
                {
                    string ver = objVer.ToString();
                    RegistryKey rkedit = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\MSSQLServer\Setup");
                    if (rkedit != null)
                    {
                        string editionTemp = rkedit.GetValue("Edition").ToString();
                        if (string.Compare(ver, "8.0") > 0)
                        {
                            version = ver;
                            edition = editionTemp;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Writes one key in one section of the INI file at filePath through the Win32 profile API.
        /// The raw API result is returned unchanged.
        /// </summary>
        public static long SetLocalSysParam(string section, string key, string value, string filePath)
        {
            return WritePrivateProfileString(section, key, value, filePath);
        }

        /// <summary>
        /// 获取配置文件参数值
        /// </summary>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <param name="def"></param>
        /// <returns></returns>
        public static string GetLocalSysParam(string section, string key, string def, string filePath)
        {
            // The 255-character buffer caps the returned value, so longer INI values come back
            // truncated. When the key or file is missing, def is returned.
            StringBuilder stringBuilder = new StringBuilder(255);
            GetPrivateProfileString(section, key, def, stringBuilder, 255, filePath);
            return stringBuilder.ToString();

        }


        /// <summary>
        /// 使用默认key加密
        /// </summary>
        /// <param name="originalValue"></param>
        /// <returns></returns>
        public static string DESEncrypt(string originalValue)
        {
            if (string.IsNullOrEmpty(originalValue))
                return "";
            return Global.DESEncrypt(originalValue, "DEFAULT_DES_KEY_PLACEHOLDER");
        }

        /// <summary>
        /// Returns Base64 of the DES-CBC ciphertext of the UTF-8 text, or "" on any failure. The
        /// key is padded with "12345678" and cut to 8 characters. For example, "ab" becomes
        /// "ab123456". The IV is built from the same prefix, so key and IV are always the same 8
        /// characters.
        /// </summary>
        public static string DESEncrypt(string originalValue, string key)
        {
            try
            {
                key += "12345678";
                string keyIV = key + "12345678";

                key = key.Substring(0, 8);
                keyIV = keyIV.Substring(0, 8);

                SymmetricAlgorithm provider = new DESCryptoServiceProvider();
                // DES needs exactly 8 key bytes. A key prefix with non-ASCII characters encodes to
                // more than 8 UTF-8 bytes, the assignment throws, and the method returns "".
                provider.Key = Encoding.UTF8.GetBytes(key);
                provider.IV = Encoding.UTF8.GetBytes(keyIV);

                ICryptoTransform transform = provider.CreateEncryptor();
                byte[] bytes = Encoding.UTF8.GetBytes(originalValue);

                MemoryStream stream = new MemoryStream();
                CryptoStream stream2 = new CryptoStream(stream, transform, CryptoStreamMode.Write);
                stream2.Write(bytes, 0, bytes.Length);
                // FlushFinalBlock writes the last padded block. Without it the final bytes would
                // be missing from the MemoryStream read just below.
                stream2.FlushFinalBlock();
                stream2.Close();

                return Convert.ToBase64String(stream.ToArray());
            }
            catch
            {
            }
            return "";
        }

        /// <summary>
        /// 使用空key解密
        /// </summary>
        /// <param name="encryptedValue"></param>
        /// <returns></returns>
        public static string DESDecrypt(string encryptedValue)
        {
            if (string.IsNullOrEmpty(encryptedValue))
                return "";
            // Decrypts with the same padding rule as DESEncrypt applied to this key argument. It
            // only reverses values encrypted with that same key.
            return Global.DESDecrypt(encryptedValue, "");
        }

        /// <summary>
        /// Reverses DESEncrypt(string, string) with the same key and IV derivation. Invalid Base64,
        /// a wrong key or bad padding all end in the catch and return "".
        /// </summary>
        public static string DESDecrypt(string encryptedValue, string key)
        {
            if (string.IsNullOrEmpty(encryptedValue))
                return "";

            try
            {
                key += "12345678";

                string keyIV = key + "12345678";


                key = key.Substring(0, 8);
                keyIV = keyIV.Substring(0, 8);

                SymmetricAlgorithm provider = new DESCryptoServiceProvider();
                provider.Key = Encoding.UTF8.GetBytes(key);
                provider.IV = Encoding.UTF8.GetBytes(keyIV);

                ICryptoTransform transform = provider.CreateDecryptor();
                byte[] inputBuffer = Convert.FromBase64String(encryptedValue);

                MemoryStream stream = new MemoryStream();
                CryptoStream stream2 = new CryptoStream(stream, transform, CryptoStreamMode.Write);
                stream2.Write(inputBuffer, 0, inputBuffer.Length);
                stream2.FlushFinalBlock();
                stream2.Close();

                return Encoding.UTF8.GetString(stream.ToArray());
            }
            catch
            {
            }
            return "";
        }

        /// <summary>
        /// Serializes Write calls so concurrent threads do not open the log file at the same time.
        /// </summary>
        private static object _lock = new object();

        /// <summary>
        /// 写日志
        /// </summary>
        /// <param name="content"></param>
        public static void Write(string content)
        {
            // Appends one timestamped line to a fixed log file. If the lock cannot be taken within
            // one second, the message is silently dropped. Any I/O error is swallowed, so logging
            // never throws to callers.
            bool gotLock = false;
            FileStream fs = null;
            StreamWriter sw = null;
            try
            {
                Monitor.TryEnter(_lock, 1000, ref gotLock);
                if (gotLock)
                {
                    fs = new FileStream(@"c:\upgrade.txt", FileMode.Append);
                    sw = new StreamWriter(fs);
                    sw.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + ": " + content);
                    sw.Flush();
                    sw.Close();
                    fs.Close();
                }
            }
            catch (Exception)
            {
                ;
            }
            finally
            {
                if (sw != null)
                {
                    sw.Close();
                }
                if (fs != null)
                    fs.Close();
                // Exit is called only when TryEnter actually took the lock. Calling it otherwise
                // would throw SynchronizationLockException.
                if (gotLock)
                {
                    Monitor.Exit(_lock);
                }
            }
        }

        /// <summary> 
        /// 测量指定字符串在指定字体、指定格式下的宽度和高度 
        /// </summary> 
        /// <param name="g">System. Drawing. Graphics</param> 
        /// <param name="clientRectangle">控件的显示区域</param> 
        /// <param name="font">要测量的字体</param> 
        /// <param name="text">要测量的字符串</param> 
        /// <param name="flags">对齐方式已经其他样式 </param> 
        /// <returns>一个Rectangle,指示字符串以指定格式在指定字体下的宽度和高度</returns> 
        public static Rectangle MeasureText(Graphics g, Rectangle clientRectangle, Font font, string text, TextFormatFlags flags)
        {
            //调用NET TextRendererh中的方法可以完成以上辅助方法的功能 
            Size proposedSize = new Size(int.MaxValue, int.MinValue);
            // The measured size is placed at the client rectangle's top-left corner, so only Width
            // and Height come from the text.
            Size size = TextRenderer.MeasureText(g, text, font, proposedSize, flags);

            return new Rectangle(clientRectangle.X, clientRectangle.Y, size.Width, size.Height);
        }
        /// <summary>
        /// 创建快捷方式
        /// </summary>
        /// <param name="workingDirectory">the path to the working directory of the application.</param>
        /// <param name="targetPath"> the path to the application that is launched when the shortcut is opened.</param>
        /// <param name="iconLocation">the path (name) of the shortcut icon.</param>
        /// <param name="lnkName">the name of the shortcut to create the lnk file.</param>
        /// <param name="isDesktopLnk">Is create desktop icon</param>
        /// <param name="isProgramLnk">Is create shortcut icon of start menu folder</param>
        /// <param name="programLnkFolder">start menu sub folder</param>
        public static void CreateShortcut(string workingDirectory, string targetPath, string iconLocation, string lnkName, bool isDesktopLnk, bool isProgramLnk, string programLnkFolder)
        {
            // Logs its arguments, then checks the working directory, target and icon in turn. It
            // logs and returns at the first missing one. Exceptions are logged instead of thrown,
            // and the finally block logs completion even after an early return.
            Write(string.Format("创建快捷方式 workingDirectory：{0}，targetPath：{1}，iconLocation：{2}，lnkName：{3}，isDesktopLnk：{4}，isProgramLnk：{5}，programLnkFolder：{6}",
                    workingDirectory,
                    targetPath,
                    iconLocation,
                    lnkName,
                    isDesktopLnk,
                    isProgramLnk,
                    programLnkFolder));
            try
            {
                if (!Directory.Exists(workingDirectory))
                {
                    Write(string.Format("目标工作目录存在{0}", workingDirectory));
                    return;
                }
                if (!File.Exists(targetPath))
                {
                    Write(string.Format("目标文件不存在{0}", targetPath));
                    return;
                }
                if (!File.Exists(iconLocation))
                {
                    Write(string.Format("快捷方式图标文件不存在{0}", iconLocation));
                    return;
                }
                string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                string programPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), "示例公司", programLnkFolder);
                // The Start Menu subfolder is created whenever the inputs are valid, even when
                // isProgramLnk is false.
                if (!Directory.Exists(programPath))
                {
                    Directory.CreateDirectory(programPath);
                }
                IWshRuntimeLibrary.WshShellClass shell = new IWshRuntimeLibrary.WshShellClass();
                IWshRuntimeLibrary.IWshShortcut shortcut;
                if (isDesktopLnk)
                {
                    // The WSH shortcut object is written to disk only when Save is called. An
                    // existing .lnk with the same name is overwritten.
                    shortcut = (IWshRuntimeLibrary.IWshShortcut)
                                    shell.CreateShortcut(Path.Combine(desktopPath, string.Format("{0}.lnk", lnkName)));
                    shortcut.TargetPath = targetPath;
                    shortcut.WorkingDirectory = workingDirectory;
                    shortcut.IconLocation = iconLocation;
                    shortcut.WindowStyle = 1;
                    shortcut.Save();
                }
                if (isProgramLnk)
                {
                    shortcut = (IWshRuntimeLibrary.IWshShortcut)
                                    shell.CreateShortcut(Path.Combine(programPath, string.Format("{0}.lnk", lnkName)));
                    shortcut.TargetPath = targetPath;
                    shortcut.WorkingDirectory = workingDirectory;
                    shortcut.IconLocation = iconLocation;
                    shortcut.WindowStyle = 1;
                    shortcut.Save();
                }
            }
            catch (Exception ex)
            {
                Write(string.Format("创建快捷方式 异常{0}", ex.Message));
            }
            finally
            {
                Write(string.Format("创建快捷方式 已完成"));
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a single-quoted T-SQL literal. For
        /// example, O'Neil becomes O''Neil. Null is returned unchanged.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns the stored value as text. A null or DBNull result gives defVal when it is
        /// non-empty, and string.Empty otherwise.
        /// </summary>
        internal static string GetSysVarById(string connString, string sysVarId, string defVal = null)
        {
            string sql = string.Format(@"SELECT sys_var_value FROM dbo.t_sys_system WHERE sys_var_id='{0}'", SqlEscape(sysVarId));
            object oValue = DbHelper.ExecuteScalar(DbHelper.DbFactory, connString, sql);
            if (DBNull.Value.Equals(oValue) || oValue == null)
            {
                if (!string.IsNullOrEmpty(defVal))
                    return defVal;
                return string.Empty;
            }
            else
                return oValue.ToString();
        }


        /// <summary>
        /// Builds the UPDATE with both values escaped by SqlEscape and returns
        /// DbHelper.ExecuteScalarInt's result as text.
        /// </summary>
        internal static string UpdateSysVar(string connString, string sysVarId, string sysVarValue)
        {
            string sql = string.Format(@"UPDATE dbo.t_sys_system SET sys_var_value='{1}' WHERE sys_var_id='{0}'", SqlEscape(sysVarId), SqlEscape(sysVarValue));
            return DbHelper.ExecuteScalarInt(DbHelper.DbFactory, connString, sql).ToString();
        }

        /// <summary>
        /// Built on every read from StrContants.PRODUCT_NAME inside a fixed title template.
        /// </summary>
        internal static string AppTitle
        {
            get
            {
                return string.Format("示例公司{0}产品升级包", StrContants.PRODUCT_NAME);
            }
        }

        //递归复制目录及子目录的所有文件
        internal static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs, Action<string> reporter = null)
        {
            // Copies files without overwriting, so a file that already exists in the destination
            // makes CopyTo throw and stops the copy part-way. reporter, when given, receives each
            // file name after it is copied.
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);

            //检查源目录是否存在  
            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException("未找到目录" + sourceDirName);
            }

            // Subdirectories are listed before the destination is created. A destination created
            // directly inside the source folder is therefore not itself copied into.
            DirectoryInfo[] dirs = dir.GetDirectories();

            //创建目标目录  
            Directory.CreateDirectory(destDirName);

            //获得源目录下的文件  
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                //设置目标目录下的文件路径  
                string temppath = Path.Combine(destDirName, file.Name);

                //复制文件  
                file.CopyTo(temppath, false);

                if (reporter != null)
                    reporter(file.Name);
            }


            //复制目录  
            if (copySubDirs)
            {

                foreach (DirectoryInfo subdir in dirs)
                {
                    //设置目标目录下的文件路径  
                    string temppath = Path.Combine(destDirName, subdir.Name);

                    //递归  
                    DirectoryCopy(subdir.FullName, temppath, copySubDirs, reporter);
                }
            }

        }

        /// <summary>
        /// Stops at the first entry found instead of listing the whole folder. A missing path
        /// throws DirectoryNotFoundException rather than returning true.
        /// </summary>
        internal static bool IsDirectoryEmpty(string path)
        {
            IEnumerable<string> items = Directory.EnumerateFileSystemEntries(path);

            using (IEnumerator<string> en = items.GetEnumerator())
            {
                return !en.MoveNext();
            }
        }
    }
}
