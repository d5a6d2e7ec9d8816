/*
 * Runs as an installer custom action that sets up a web application's IIS entries, its SQL Server
 * databases and its web.config. Install copies the installer parameters into static fields and
 * saves a few of them for uninstall. Unless the IIS version parameter is "#5", it creates an
 * application pool and registers script maps. When attachDB is "1" it creates or attaches two
 * databases, and it always writes connection strings and SMTP settings. Commit reads the same
 * static fields to turn the virtual directory into a pooled application and to write the AD and
 * mcGlobals sections. Uninstall and Rollback detach the databases and remove the virtual directory
 * and pool.
 */
namespace mathclassCustomInstaller
{
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration;
using System.Configuration.Install;
using System.Data.SqlClient;
using System.Reflection;
using System.IO;
using System.Data;
using System.Diagnostics;
using System.Web.Configuration;
using System.Text.RegularExpressions;
using ALRADEX.CustomWebConfig;
using System.Net.Configuration;
using System.Net.Mail;
using System.DirectoryServices;

    /// <summary>
    /// Installer action: IIS application pool and script maps, databases and web.config settings.
    /// </summary>
    [RunInstaller(true)]
    public class SetupAction : Installer
    {
        /// <summary>
        /// Base name for databases and embedded scripts: DBInstaller appends "DB", so MC gives mcDB
        /// and MC + ASPNET gives mcASPNETDB, with scripts such as createmc.sql and
        /// installmcASPNET.sql.
        /// </summary>
        const string MC = "mc";
        const string ASPNET = "ASPNET";

        /// <summary>
        /// Static state shared by Install, Commit, Uninstall and the nested helpers. getUserInput
        /// fills these fields, and Uninstall overwrites five of them from the saved state. Commit
        /// reads them without reloading, so it relies on Install having set them in the same
        /// process.
        /// </summary>
        private static string targetSite;
        private static string targetVDir;
        private static string targetDir;
        private static string dbSource;
        private static string webServer;
        private static string webRoot;
        private static string email;
        private static string rootOrg;
        private static string adName;
        private static string adStr;
        private static string chatServer;
        private static string videoServer;
        private static string videoRoot;
        private static string ftpRoot;
        private static string iisVersion;
        private static string mailServer;
        private static string attachDB;
        /// <summary>
        /// The pool name is fixed rather than read from input, so CreateAppPool,
        /// assignVDirToAppPool and deleteAppPool all address the same pool.
        /// </summary>
        private static string appPool = "mathclassAppPool";
        
        public override void Install(IDictionary stateSaver) 
        {
            base.Install(stateSaver);
            try
            {
                // get the user input from the installer context
                getUserInput(Context);

                if (targetSite == null)
                    throw new InstallException("IIS Site Name Not Specified!");
                if (targetSite.StartsWith("/LM/"))
                {
                    targetSite = targetSite.Substring(4);
                }
                // save information for uninstall
                stateSaver.Add("dbSource", dbSource);
                stateSaver.Add("targetSite", targetSite);
                stateSaver.Add("targetVDir", targetVDir);
                stateSaver.Add("iisVersion", iisVersion);
                stateSaver.Add("attachDB", attachDB);

                // IIS 6 configuration
                if(iisVersion != "#5")
                {
                    IISAppConfig.CreateAppPool(appPool);
                    IISAppConfig.RegisterScriptMaps(targetSite, targetVDir);
                }

                // deal with database
                if(attachDB == "1")
                {
                    // The mc database is handled before the mcASPNET one. Each call either runs
                    // the create and install scripts or runs the attach script, depending on
                    // whether its .mdf file already exists.
                    DBInstaller.install(targetDir, dbSource, MC);
                    DBInstaller.install(targetDir, dbSource, MC + ASPNET);
                }
				
				// make some web.config changes
                ConfigApp.configConnectionString(targetSite, targetVDir);
                ConfigApp.configEmail(targetSite, targetVDir, email, mailServer);
            }
            catch (Exception e)
            {
                throw e;
            }
		}
		
		/// <summary>
		/// Runs after the files are copied, using the static fields that Install set, not
		/// savedState.
		/// </summary>
		public override void Commit (IDictionary savedState)
		{
			base.Commit(savedState);
            if (iisVersion != "#5")
            {
                // The virtual directory is turned into an application here, after file copy, under
                // the pool created during Install.
                IISAppConfig.assignVDirToAppPool(targetSite, targetVDir, appPool);
            }
            // The AD connection string and the global settings are written at commit time. Neither
            // call is wrapped, so a failure here propagates out of Commit.
            ConfigApp.configADsection(targetSite, targetVDir, adName, adStr); 
            ConfigApp.configMcGlobals(targetSite, targetVDir, webServer, webRoot, rootOrg, videoServer, videoRoot, ftpRoot, chatServer, email);

		}
		
		public override void Rollback(IDictionary savedState)
		{
            // Uninstall runs first so the database and IIS changes are undone before the base
            // rollback.
            Uninstall(savedState);
			base.Rollback(savedState);
		}
		
		public override void Uninstall(IDictionary savedState)
		{
			base.Uninstall(savedState);

            // The presence of "dbSource" means Install reached its stateSaver calls. The other
            // four keys are read the same way because Install adds all five together.
            if(savedState.Contains("dbSource"))
            {
                dbSource = (string)savedState["dbSource"];
                targetSite = (string)savedState["targetSite"];
                targetVDir = (string)savedState["targetVDir"];
                iisVersion = (string)savedState["iisVersion"];
                attachDB = (string)savedState["attachDB"];
            }

            // Every failure in this block is swallowed. An exception in deleteVDir therefore skips
            // deleteAppPool, but uninstall still completes.
            try
            {
                if(attachDB == "1")
                {
                    // These literal names match what install builds from MC + "DB" and MC + ASPNET
                    // + "DB".
                    DBInstaller.uninstall(dbSource, "mcDB");
                    DBInstaller.uninstall(dbSource, "mcASPNETDB");
                }
                if(iisVersion != "#5")
                {
                    IISAppConfig.deleteVDir(targetSite, targetVDir);
                    IISAppConfig.deleteAppPool(appPool);
                }
            }
            catch
            {
                // no-op here
            }
		}

        /// <summary>
        /// Reads lowercase keys from the installer context; a missing key yields null. "aduser",
        /// "addomain" and "targetdir" must be present, or the Split and Substring calls below
        /// throw.
        /// </summary>
        static void getUserInput(InstallContext Context)
        {
            // basic config
            targetSite = Context.Parameters["targetsite"];
            targetVDir = Context.Parameters["targetvdir"];
            targetDir = Context.Parameters["targetdir"];
            dbSource = Context.Parameters["databaseserver"];
            webServer = Context.Parameters["webserver"];
            mailServer = Context.Parameters["mailserver"];
            chatServer = Context.Parameters["chatserver"];
            videoServer = Context.Parameters["videoserver"];
            videoRoot = Context.Parameters["videoroot"];
            ftpRoot = Context.Parameters["ftproot"];
            email = Context.Parameters["email"];
            iisVersion = Context.Parameters["iisversion"];
            attachDB = Context.Parameters["attachdb"];
            // AD authentication

            // AD user(s)
            string[] aduser = Context.Parameters["aduser"].Split(';');
            for(int i=0; i<aduser.Length; ++i)
            {
                aduser[i] = aduser[i].Trim();
            }
            adStr = Context.Parameters["adserver"] + ";" +
                    Context.Parameters["addn"] + ";" + string.Join(";", aduser);
            
            // AD domain(s) & root org
            string[] domains = Context.Parameters["addomain"].Split(';');
            adName = domains[0].Trim();
            rootOrg = (domains.Length > 1) ? domains[1].Trim() : "";

            // IIS site root dir
            webRoot = targetDir.Substring(0, targetDir.LastIndexOf("\\" + targetVDir + "\\"));
        }


        /// <summary>
        /// Each method opens the web.config at "/" + targetVDir on the site named by its
        /// ServerComment. It changes one section or group and saves, so every call opens and writes
        /// the file independently.
        /// </summary>
        internal class ConfigApp
        {
            public static string MCCONNSTRNAME = "mc";
            /// <summary>
            /// "LocalSqlServer" is the connection string name that ASP.NET's built-in membership,
            /// role and profile providers use by default.
            /// </summary>
            public static string ASPNETCONNSTRNAME = "LocalSqlServer";

            public static void configConnectionString(string targetSite, string targetVDir)
            {
                string siteName = getFriendlySiteName(targetSite);

                try
                {
                    System.Configuration.Configuration config = 
                            System.Web.Configuration.WebConfigurationManager.OpenWebConfiguration("/" 
                                        + targetVDir, siteName);
                    
                    // set up mc database connection
                    string mcConnStr = DBInstaller.getConnectionString(dbSource, MC + "DB");
                    ConnectionStringSettings setting = new ConnectionStringSettings();
                    setting.Name = MCCONNSTRNAME;
                    setting.ConnectionString = mcConnStr;
                    // Clearing first removes every existing entry, so only the two strings added
                    // here remain. Re-adding LocalSqlServer therefore does not collide with an
                    // inherited entry.
                    config.ConnectionStrings.ConnectionStrings.Clear();
                    config.ConnectionStrings.ConnectionStrings.Add(setting);

                    // set up aspnet database connection
                    setting = new ConnectionStringSettings();
                    setting.Name = ASPNETCONNSTRNAME;
                    setting.ConnectionString = DBInstaller.getConnectionString(dbSource, "mcASPNETDB");
                    config.ConnectionStrings.ConnectionStrings.Add(setting);

                    // Encryption is applied only when the mc connection string contains "password"
                    // in any letter case.
                    if (Regex.IsMatch(mcConnStr, "password", RegexOptions.IgnoreCase))
                    {
                        // encrypt connection strings
                        ConfigurationSection section = config.GetSection("ConnectionStrings");
                        // The DPAPI provider encrypts the section with a key tied to this machine.
                        // ForceSave makes Save write the protected section even if it would
                        // otherwise count as unchanged.
                        section.SectionInformation.ProtectSection("DataProtectionConfigurationProvider");
                        section.SectionInformation.ForceSave = true;
                    }

                    config.Save();
                }
                catch (Exception e)
                {
                    // The install fails and tells the user what to set by hand.
                    throw new InstallException("The connection strings could not be written to web.config: " + e.Message, e);
                }
            }
	
            public static void configEmail(string targetSite, string targetVDir, string email, string mailServer)
            {
                string siteName = getFriendlySiteName(targetSite);

                try
                {
                    System.Configuration.Configuration config = 
                            System.Web.Configuration.WebConfigurationManager.OpenWebConfiguration("/" 
                                        + targetVDir, siteName);
                    
                    // set up smtp info
                    MailSettingsSectionGroup mailSettings = config.GetSectionGroup("system.net/mailSettings") 
                                                                as MailSettingsSectionGroup;
                    mailSettings.Smtp.DeliveryMethod = SmtpDeliveryMethod.Network;
                    mailSettings.Smtp.From = email;
                    mailSettings.Smtp.Network.Host = mailServer;
                    // Delivery goes over the network to mailServer on port 25, with email as the
                    // sender address.
                    mailSettings.Smtp.Network.Port = 25;

                    config.Save();
                }
                catch (Exception e)
                {
                    // The install fails and tells the user what to set by hand.
                    throw new InstallException("The mail settings could not be written to web.config: " + e.Message, e);
                }
            }
            
            /// <summary>
            /// Unlike the other writers, this method has no try block, so configuration errors
            /// reach Commit unwrapped.
            /// </summary>
            public static void configMcGlobals(string targetSite, string targetVDir, string webServer, string webRoot, 
                                    string rootOrg, string videoServer, string videoRoot, string ftpRoot,
                                    string chatServer, string email)
            {
                string siteName = getFriendlySiteName(targetSite);

                System.Configuration.Configuration config = 
                        System.Web.Configuration.WebConfigurationManager.OpenWebConfiguration("/" + targetVDir, 
                                                    siteName);

                // set up mcGlobals
                mcGlobals mcSection = config.GetSection("webclass/mcGlobals") as mcGlobals;
                mcSection.rootSite = webServer;
                mcSection.rootDir = webRoot;
                mcSection.rootOrg = rootOrg;
                mcSection.chatSite = chatServer;
                mcSection.videoSite = videoServer;
                mcSection.videoDir = videoRoot;
                mcSection.ftpRoot = ftpRoot;
                mcSection.helpMail = email;

                config.Save();
            }

            public static void configADsection(string targetSite, string targetVDir, string adName, string adStr)
            {
                    // Finding the site and opening the config happen outside the try, so errors
                    // there propagate directly rather than through the rethrow below.
                    string siteName = getFriendlySiteName(targetSite);
                    System.Configuration.Configuration config
                        = System.Web.Configuration.WebConfigurationManager.OpenWebConfiguration("/"+ targetVDir, siteName);   
                try
                {

                    ADSection section = config.GetSection("ADSection") as ADSection;

                    AdConnStrCollection connStrCollection = section.AdConnStrings;
                    // One element named adName is added with the combined "server;dn;users" string
                    // built in getUserInput.
                    AdConnStrElement connStr = new AdConnStrElement();

                    connStr.Name = adName;
                    connStr.ADConnStr = adStr;
                    connStrCollection.Add(connStr);
                    
                    // The whole AD section is encrypted with DPAPI, because adStr carries
                    // directory server and account details.
                    section.SectionInformation.ProtectSection("DataProtectionConfigurationProvider");
                    section.SectionInformation.ForceSave = true;
                    
                    config.Save();


                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            /// <summary>
            /// Given the index of a given site, it returns the "friendly" descriptive Server Comment
            /// </summary>
            /// <param name="targetSite"></param>
            /// <returns></returns>
            private static string getFriendlySiteName(string targetSite)
            {         
                // get site VROOT
                DirectoryEntry iisSite = new DirectoryEntry("IIS://LocalHost/" + targetSite);
                // If the site entry has no ServerComment value, Value is null and ToString throws.
                // The name returned is what OpenWebConfiguration expects as its site argument.
                return iisSite.Properties["ServerComment"].Value.ToString();
            }


        }

        /// <summary>
        /// Provides convenient methods needed for configuring IIS.
        /// </summary>
        internal class IISAppConfig
        {
            /// <summary>
            /// The one and only AppPool Node in the IIS Configuration
            /// </summary>
            public const string APPPOOLSPATH = "IIS://Localhost/W3SVC/AppPools";

            /// <summary>
            /// The string format for getting the application root in terms of the server index
            /// </summary>
            public const string FMTIISSTR = "IIS://Localhost/{0}/ROOT{1}{2}";

            /// <summary>
            /// The IIS String Separator
            /// </summary>
            public const string IISSTRSEP = "/";

            /// <summary>
            /// Register script maps since this is a new application not inherited from site.
            /// </summary>
            /// <param name="targetSite"></param>
            /// <param name="targetVDir"></param>
            public static void RegisterScriptMaps(string targetSite, string targetVDir)
            {
                // The tool path is the framework folder under the SystemRoot environment variable.
                // Example: site "W3SVC/1" and vdir "mc" give arguments "-s W3SVC/1/ROOT/mc", which
                // registers script maps at that path recursively.
                string sysRoot = Environment.GetEnvironmentVariable("SystemRoot");

                ProcessStartInfo psi = new ProcessStartInfo();

                psi.FileName = Path.Combine(sysRoot, "Microsoft.NET\\Framework\\v2.0.50727\\aspnet_regiis.exe");
                psi.Arguments = String.Format("-s {0}/ROOT/{1}", targetSite, targetVDir);
                psi.CreateNoWindow = true;
                psi.UseShellExecute = false;

                // Start returns without waiting, so aspnet_regiis may still be running while
                // Install goes on to the database steps.
                Process.Start(psi);
            }

            /// <summary>
            /// This is related to the VDir so it must be defined and run *after* the copying of files
            /// </summary>
            /// <param name="targetSite"></param>
            /// <param name="targetVdir"></param>
            /// <param name="appPool"></param>
            public static void assignVDirToAppPool(String targetSite, String targetVdir, String appPool)
            {
                DirectoryEntry newVDirEntry = new DirectoryEntry(
                    String.Format(FMTIISSTR, targetSite, IISSTRSEP, SetupAction.targetVDir));
                String schemaClassName = newVDirEntry.SchemaClassName;
                // Only an IIS virtual directory entry is converted. AppCreate3 takes the
                // application mode (2 is pooled), the pool name, and true to create the pool if it
                // is missing.
                if (schemaClassName.EndsWith("VirtualDir"))
                {
                    Object[] args = new Object[3] {2, appPool, true };
                    newVDirEntry.Invoke("AppCreate3", args); // make this as an application with my app pool
                    newVDirEntry.Properties["AppIsolated"][0] = "2";
                }
            }

            /// <summary>
            /// Creates a new application pool in IIS6
            /// </summary>
            /// <param name="appPoolName"></param>
            public static void CreateAppPool(String appPoolName)
            {
                // make sure it will be created in the right node
                if (APPPOOLSPATH.EndsWith(@"/W3SVC/AppPools"))
                {
                    // create the new app pool in the specified path
                    DirectoryEntry newAppPool;
                    // Adding a child of schema class IIsApplicationPool under the AppPools node
                    // defines a pool. CommitChanges writes it to the IIS metabase.
                    DirectoryEntry root = new DirectoryEntry(APPPOOLSPATH);
                    newAppPool = root.Children.Add(appPoolName, "IIsApplicationPool");
                    newAppPool.CommitChanges();
                }
                else // if not, then throw an error
                {
                    throw new Exception(" Failed in CreateAppPool; application pools can only be created in the */W3SVC/AppPools node.");
                }
            }
            
            /// <summary>
            /// Deletes an application pool in IIS6
            /// </summary>
            /// <param name="appPoolToDelete"></param> 
            public static void deleteAppPool(string appPoolToDelete)
            {
                // Every pool whose name matches, ignoring case, is removed with its subtree. If no
                // pool matches, nothing happens.
                DirectoryEntry appPoolApp = new DirectoryEntry(APPPOOLSPATH); 
                
                foreach(DirectoryEntry child in appPoolApp.Children)
                {
                    if(appPoolToDelete.Equals(child.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        child.DeleteTree();
                    }
                }
            }

            public static void deleteVDir(string targetSite, string targetVDir)
            {
                DirectoryEntry rootEntry = new DirectoryEntry(
                    string.Format(FMTIISSTR, targetSite, "", ""));
                String schemaClassName = rootEntry.SchemaClassName; 
                if (schemaClassName.EndsWith("VirtualDir"))
                {
                    Object[] args = new Object[2] { schemaClassName, targetVDir };
                    rootEntry.Invoke("Delete", args);
                    rootEntry.CommitChanges();
                }
            }

        }

        internal class DBInstaller
        {
            public static void install(string targetDir, string dbSource, string dbToInstall)
            {
                // Example: targetDir "C:\site\mc\" and dbToInstall "mc" give database mcDB and
                // file "C:\site\mc\App_Data\mcDB_Data.mdf". targetDir is concatenated directly, so
                // it must end with a backslash.
                string database = dbToInstall + "DB";
                string mdfPath = Path.Combine((targetDir + "App_Data"), dbToInstall + "DB_Data.mdf");
                bool databaseFileExisted = File.Exists(mdfPath);

                // don't specify initial catalog since db not yet created
                string conStr = getConnectionString(dbSource);

                // With no existing .mdf, the create script runs on the server connection and the
                // install script then runs inside the new database. An existing file is attached
                // instead.
                if (!databaseFileExisted)
                {
                    ExecuteSql(conStr, database, "create" + dbToInstall + ".sql", targetDir);
                    // specify initial catalog to the newly created database
                    conStr = getConnectionString(dbSource, database);
                    ExecuteSql(conStr, database, "install" + dbToInstall + ".sql", targetDir);
                }
                else
                {
                    // specify initial catalog to the attached database
                    ExecuteSql(conStr, database, "attach" + dbToInstall + ".sql", targetDir);
                    conStr = getConnectionString(dbSource, database);
                }
            }

            /// <summary>
            /// Connects to master because the target database is being removed. Any failure is
            /// ignored so uninstall can go on, and the connection is closed either way.
            /// </summary>
            public static void uninstall(string dbSource, string database)
            {
                // master is used because a database cannot be detached while it is the
                // connection's current database.
                string conStr = getConnectionString(dbSource, "master");
                SqlConnection sqlCon = new SqlConnection(conStr);
                try
                {
                    ExecuteDrop(sqlCon, database);
                }
                catch
                {
                    // no-op here
                }
                finally
                {
                    sqlCon.Close();
                }
            }
    
            private static string getConnectionString(string dbSource)
            {
                // No initial catalog is given, so the connection opens in the login's default
                // database. Integrated security means the installer's Windows account is used.
                return "data source=" + dbSource + ";" + "integrated security=SSPI";
            }
            
            public static string getConnectionString(string dbSource, string database)
            {
                return "data source=" + dbSource + ";" + "integrated security=SSPI;" 
                                        + "initial catalog=" + database;
            }

            static void ExecuteSql(string conStr, string database, string script, string targetDir)
            {
                // The pattern matches "GO" at the start of any line, in any case. Splitting on it
                // gives the separate batches that SqlCommand can run, because GO is not T-SQL
                // itself.
                Regex regex = new Regex("^GO",
                            RegexOptions.IgnoreCase | RegexOptions.Multiline);

                // when code is built, then copied from codespace to site dir
                // the target dir may have different form from the default msi dir
                // so need Filter
                string[] batches;
                string sql = GetScript(script);
                try
                {
                    // The folder path baked into the scripts is rewritten to the real install
                    // folder. If the replace throws, the script keeps its original paths.
                    sql = Regex.Replace(sql, DEFAULTDBDIR, targetDir, RegexOptions.IgnoreCase | RegexOptions.Multiline);
                }
                catch(Exception)
                {
                    // no-op here
                    // just use default msi dir from the script
                }
                batches = regex.Split(sql);

                SqlConnection sqlCon = new SqlConnection(conStr);
                sqlCon.Open();
                SqlCommand cmd = sqlCon.CreateCommand();
                cmd.Connection = sqlCon;
                try
                {
                    foreach (string batch in batches)
                    {
                        // Empty pieces, such as the text before a leading GO, are skipped. All
                        // batches run in order on one open connection.
                        if (batch.Length > 0)
                        {
                            cmd.CommandText = batch;
                            cmd.CommandType = CommandType.Text;
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                catch (SqlException e)
                {
                    // Scripts named with alter or rollback pass the error on. Any other failed
                    // script has its database detached first, then passes the error on too.
                    if (script.Contains("alter"))
                        throw e;
                    if (script.Contains("rollback"))
                        throw e;
                    // ExecuteDrop reopens the connection and detaches the database before the SQL
                    // error is rethrown. If the detach itself throws, that exception replaces the
                    // original one.
                    ExecuteDrop(sqlCon, database);
                    throw e;
                }
                finally
                {
                    sqlCon.Close();
                }
            }

            /// <summary>
            /// This is a regex pattern, not a literal path: each doubled backslash in the pattern
            /// matches one backslash in the script text.
            /// </summary>
            private static string DEFAULTDBDIR = "C:\\\\work\\\\may0207\\\\mc\\\\";

            static void ExecuteDrop(SqlConnection sqlCon, string database)
            {
                // Any open connection is closed so the detach starts on a freshly opened one,
                // whatever state the failed batch left behind.
                if (!(sqlCon.State == ConnectionState.Closed))
                    sqlCon.Close();
                sqlCon.Open();

                SqlCommand cmd = sqlCon.CreateCommand();
                cmd.Connection = sqlCon;
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "use master";
                cmd.ExecuteNonQuery();

                string text = GetScript("detach.sql");
                // The embedded detach script names mcDB. Every occurrence, in any case, is
                // replaced by the requested name, so mcASPNETDB can be detached with the same
                // script.
                text = Regex.Replace(text, "mcDB", database,
                                    RegexOptions.IgnoreCase | RegexOptions.Multiline);
                cmd.CommandText = text;
                cmd.CommandType = CommandType.Text;
                cmd.ExecuteNonQuery();

                sqlCon.Close();
            }

            private static string GetScript(string name)
            {
                Assembly myAssembly = Assembly.GetExecutingAssembly();
                // The resource name is the assembly's simple name, a dot, then the file name. If
                // no such resource exists, the stream is null and the StreamReader constructor
                // throws.
                Stream stream = myAssembly.GetManifestResourceStream(
                    myAssembly.GetName().Name + "." + name);
                using (StreamReader reader = new StreamReader(stream))
                    return reader.ReadToEnd();
            }
        }
    }   // end of class SetupAction
}
