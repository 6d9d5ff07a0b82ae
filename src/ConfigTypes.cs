/*
 * Declares two enums whose first members are set to zero. ConfigType tells web configuration from
 * executable configuration, and XMLType lists kinds of XML file; later members take the next
 * integers, so ExeConfig is 1 and NHibernate is 2.
 */
using System.Security.Cryptography;
using System.Windows.Forms;
using EVMETOR.UpgradeTool;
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
    /// ConfigType：配置类型
    /// </summary>
    public enum ConfigType
    {
        WebConfig = 0,
        ExeConfig
    }

    /// <summary>
    /// XMLType：XML文件类型，目前只对应1，2类型
    /// </summary>
    public enum XMLType
    {
         WebConfig =0,
         AppConfig,
         NHibernate,
         XmlDoc
    }
}
