using System;
using System.Collections;
using System.Configuration.Install;
using System.DirectoryServices;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Web.Configuration;
using System.Web.Hosting;
using System.Xml;
using mathclassCustomInstaller;

/// <summary>
/// Does the setup program's part for SetupAction: sets up a site folder, the IIS metabase stand-in
/// and aspnet_regiis under a work folder, then runs Install and Commit, or Uninstall with the saved
/// state, the way an installer would with the parameters given as name=value.
/// </summary>
public class InstallerHost
{
    static int Main(string[] args)
    {
        if (args.Length < 2 || (args[0] != "install" && args[0] != "uninstall"))
        {
            Console.WriteLine("usage: InstallerHost install <work folder> targetsite=W3SVC/1 targetvdir=mc ... | uninstall <work folder>");
            return 1;
        }
        return Run(args);
    }

    public static int Run(string[] args)
    {
        string work = Path.GetFullPath(args[1]);
        string site = Path.Combine(work, "site");
        string stateFile = Path.Combine(work, "mathclassCustomInstaller.InstallState");
        Environment.SetEnvironmentVariable("IIS_METABASE", Path.Combine(work, "metabase"));
        Environment.SetEnvironmentVariable("SystemRoot", Path.Combine(work, "windows"));

        if (args[0] == "uninstall")
        {
            IDictionary state;
            using (Stream s = File.OpenRead(stateFile))
                state = (IDictionary)new BinaryFormatter().Deserialize(s);
            SetupAction installer = new SetupAction();
            installer.Context = new InstallContext();
            installer.Uninstall(state);
            File.Delete(stateFile);
            Console.WriteLine("Uninstalled.");
            return 0;
        }

        string[] parameters = new string[args.Length - 2];
        Array.Copy(args, 2, parameters, 0, parameters.Length);
        string vdir = "";
        foreach (string p in parameters)
            if (p.StartsWith("targetvdir="))
                vdir = p.Substring(11);
        SetUpSite(site, work);
        SeedMetabase(site, vdir);
        Runner runner = (Runner)ApplicationHost.CreateApplicationHost(typeof(Runner), "/" + vdir, site);
        string error = runner.InstallAndCommit(parameters, stateFile);
        Console.WriteLine(error == null ? "Installed and committed." : "Install failed: " + error + " (rolled back)");
        return error == null ? 0 : 1;
    }

    /// <summary>
    /// The site gets the shipped web.config with the DPAPI stand-in registered, and bin; the
    /// aspnet_regiis stand-in goes where the installer looks for it under SystemRoot.
    /// </summary>
    static void SetUpSite(string site, string work)
    {
        string here = AppDomain.CurrentDomain.BaseDirectory;
        Directory.CreateDirectory(Path.Combine(site, "bin"));
        foreach (string dll in new[] { "InstallerHost.exe", "mathclassCustomInstaller.dll", "ALRADEXCustomWebConfig.dll", "System.DirectoryServices.dll", "DpapiConfigProvider.dll" })
            File.Copy(Path.Combine(here, dll), Path.Combine(site, "bin", dll), true);

        XmlDocument config = new XmlDocument();
        config.Load(Path.Combine(here, "web.config"));
        XmlElement providers = config.CreateElement("providers");
        providers.InnerXml = "<remove name=\"DataProtectionConfigurationProvider\" />"
            + "<add name=\"DataProtectionConfigurationProvider\" type=\"DpapiConfigProvider.ProtectedDataConfigurationProvider, DpapiConfigProvider\" />";
        XmlElement protectedData = config.CreateElement("configProtectedData");
        protectedData.AppendChild(providers);
        config.DocumentElement.InsertAfter(protectedData, config.DocumentElement["configSections"]);
        config.Save(Path.Combine(site, "web.config"));

        string regiis = Path.Combine(work, "windows", "Microsoft.NET", "Framework", "v2.0.50727");
        Directory.CreateDirectory(regiis);
        File.Copy(Path.Combine(here, "aspnet_regiis.exe"), Path.Combine(regiis, "aspnet_regiis.exe"), true);
    }

    /// <summary>
    /// The site W3SVC/1 with its ServerComment, ROOT, the virtual directory and the pools node, as
    /// IIS and the setup program would have made them.
    /// </summary>
    static void SeedMetabase(string site, string vdir)
    {
        DirectoryEntry w3svc = new DirectoryEntry("IIS://localhost/W3SVC");
        Seed(w3svc, "AppPools", "IIsApplicationPools", null, null);
        DirectoryEntry web = Seed(w3svc, "1", "IIsWebServer", "ServerComment", "Default Web Site");
        DirectoryEntry root = Seed(web, "ROOT", "IIsWebVirtualDir", null, null);
        if (vdir != "")
            Seed(root, vdir, "IIsWebVirtualDir", "Path", site);
    }

    static DirectoryEntry Seed(DirectoryEntry parent, string name, string schemaClass, string property, string value)
    {
        foreach (DirectoryEntry child in parent.Children)
            if (string.Equals(child.Name, name, StringComparison.OrdinalIgnoreCase))
                return child;
        DirectoryEntry entry = parent.Children.Add(name, schemaClass);
        if (property != null)
            entry.Properties[property].Value = value;
        entry.CommitChanges();
        return entry;
    }
}

/// <summary>
/// Runs the installer inside the site's ASP.NET domain, where WebConfigurationManager can open the
/// site's web.config.
/// </summary>
public class Runner : MarshalByRefObject
{
    /// <summary>
    /// Mono caches each opened Configuration, and a later Save of a cached one writes the sections it
    /// only read as empty; this table keeps nothing, so each step opens web.config afresh.
    /// </summary>
    class NoCache : Hashtable
    {
        public override void Add(object key, object value) { }
        public override object this[object key] { get { return null; } set { } }
    }

    public string InstallAndCommit(string[] parameters, string stateFile)
    {
        typeof(WebConfigurationManager).GetField("configurations", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new NoCache());
        SetupAction installer = new SetupAction();
        installer.Context = new InstallContext();
        foreach (string p in parameters)
        {
            int eq = p.IndexOf('=');
            installer.Context.Parameters[p.Substring(0, eq)] = p.Substring(eq + 1);
        }
        Hashtable state = new Hashtable();
        try
        {
            installer.Install(state);
        }
        catch (Exception e)
        {
            installer.Rollback(state);
            return e.Message;
        }
        installer.Commit(state);
        using (Stream s = File.Create(stateFile))
            new BinaryFormatter().Serialize(s, state);
        return null;
    }
}
