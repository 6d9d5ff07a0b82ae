// 替身：代替 IIS 的 Microsoft.Web.Administration（此类机器上没有 IIS）。
// 只含 Global.cs 调用的类型与成员，在内存中保存站点与应用程序池，不连接任何 IIS。
using System.Collections.Generic;

namespace Microsoft.Web.Administration
{
    public enum ObjectState { Starting, Started, Stopping, Stopped }

    public enum ManagedPipelineMode { Integrated }

    public enum ProcessModelIdentityType { LocalSystem }

    public class ServerManager
    {
        private readonly ApplicationPoolCollection _applicationPools = new ApplicationPoolCollection();
        private readonly SiteCollection _sites = new SiteCollection();

        public ApplicationPoolCollection ApplicationPools { get { return _applicationPools; } }

        public SiteCollection Sites { get { return _sites; } }

        /// <summary>
        /// Saves nothing, unlike the real ServerManager, which writes pending changes to the IIS
        /// configuration. Every edit stays in this object and is gone once it is dropped.
        /// </summary>
        public void CommitChanges() { }
    }

    public class ProcessModel
    {
        public ProcessModelIdentityType IdentityType { get; set; }
    }

    public class ApplicationPool
    {
        private readonly ProcessModel _processModel = new ProcessModel();

        public ApplicationPool() { State = ObjectState.Stopped; }

        public string Name { get; set; }
        public ObjectState State { get; private set; }
        public bool Enable32BitAppOnWin64 { get; set; }
        public string ManagedRuntimeVersion { get; set; }
        public ManagedPipelineMode ManagedPipelineMode { get; set; }
        public ProcessModel ProcessModel { get { return _processModel; } }

        public ObjectState Start() { return State = ObjectState.Started; }

        public ObjectState Stop() { return State = ObjectState.Stopped; }

        public void Recycle() { State = ObjectState.Started; }
    }

    public class ApplicationPoolCollection : List<ApplicationPool>
    {
        public ApplicationPool this[string name] { get { return Find(p => p.Name == name); } }

        public ApplicationPool Add(string name)
        {
            ApplicationPool pool = new ApplicationPool { Name = name };
            Add(pool);
            return pool;
        }
    }

    public class Site
    {
        private readonly ApplicationCollection _applications = new ApplicationCollection();

        public string Name { get; set; }
        public ApplicationCollection Applications { get { return _applications; } }
    }

    public class SiteCollection : List<Site>
    {
        public Site this[string name] { get { return Find(s => s.Name == name); } }
    }

    public class VirtualDirectory
    {
        public string PhysicalPath { get; set; }
    }

    public class VirtualDirectoryCollection : List<VirtualDirectory> { }

    public class Application
    {
        private readonly VirtualDirectoryCollection _virtualDirectories = new VirtualDirectoryCollection();

        public string Path { get; set; }
        public string ApplicationPoolName { get; set; }
        public VirtualDirectoryCollection VirtualDirectories { get { return _virtualDirectories; } }
    }

    public class ApplicationCollection : List<Application>
    {
        public Application this[string path] { get { return Find(a => a.Path == path); } }

        public Application Add(string path, string physicalPath)
        {
            Application app = new Application { Path = path };
            app.VirtualDirectories.Add(new VirtualDirectory { PhysicalPath = physicalPath });
            Add(app);
            return app;
        }
    }
}
