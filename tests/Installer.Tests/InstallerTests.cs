using System;
using System.Configuration.Install;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml;
using DpapiConfigProvider;
using mathclassCustomInstaller;
using Xunit;

// The host sets process-wide environment variables, so these tests run one at a time.
[CollectionDefinition("installer", DisableParallelization = true)]
public class InstallerCollection { }

[Collection("installer")]
public class InstallerTests
{
	/// <summary>
	/// aduser carries spaces to be trimmed, addomain splits at ';' into AD name and root
	/// organisation, and targetdir ends in the vdir name.
	/// </summary>
	static readonly string[] Parameters = {
		"targetvdir=mc", "targetdir=C:\\Inetpub\\wwwroot\\mc\\", "databaseserver=dbserver",
		"webserver=www.example", "mailserver=mail.example", "chatserver=chat.example",
		"videoserver=video.example", "videoroot=/video", "ftproot=/ftp", "email=help@example.com",
		"iisversion=6", "attachdb=0", "aduser=user1; user2", "adserver=ad.example", "addn=dc=example",
		"addomain=ALRADEX;SCHOOL" };

	static string Work()
	{
		// A fresh directory per test keeps runs from sharing install state; each test deletes it.
		return Path.Combine(Path.GetTempPath(), "install-" + Guid.NewGuid().ToString("N"));
	}

	static string[] Args(string action, string work, params string[] extra)
	{
		return new[] { action, work }.Concat(extra).Concat(Parameters).ToArray();
	}

	static bool HasChild(string path, string name)
	{
		return new DirectoryEntry(path).Children.Cast<DirectoryEntry>().Any(e => e.Name == name);
	}

	[Fact]
	public void InstallCommitThenUninstall()
	{
		string work = Work();
		// targetsite selects IIS site 1; the failing test below omits it.
		Assert.Equal(0, InstallerHost.Run(Args("install", work, "targetsite=/LM/W3SVC/1")));

		Assert.True(HasChild("IIS://Localhost/W3SVC/AppPools", "mathclassAppPool"));
		DirectoryEntry vdir = new DirectoryEntry("IIS://LocalHost/W3SVC/1/ROOT/mc");
		Assert.Equal("2", vdir.Properties["AppIsolated"].Value);
		Assert.Equal("mathclassAppPool", vdir.Properties["AppPoolId"].Value);

		string log = Path.Combine(work, "windows", "aspnet_regiis.log");
		// The log may appear after Run returns, so this waits up to 100 × 100 ms = 10 s.
		for (int i = 0; i < 100 && !File.Exists(log); i++)
			Thread.Sleep(100);
		Assert.Equal("-s W3SVC/1/ROOT/mc", File.ReadAllText(log).Trim());

		XmlDocument config = new XmlDocument();
		config.Load(Path.Combine(work, "site", "web.config"));
		XmlElement c = config.DocumentElement;
		// Database names are built from the vdir "mc": mcDB and mcASPNETDB.
		Assert.Equal("data source=dbserver;integrated security=SSPI;initial catalog=mcDB",
			c.SelectSingleNode("connectionStrings/add[@name='mc']/@connectionString").Value);
		Assert.Equal("data source=dbserver;integrated security=SSPI;initial catalog=mcASPNETDB",
			c.SelectSingleNode("connectionStrings/add[@name='LocalSqlServer']/@connectionString").Value);
		XmlElement smtp = (XmlElement)c.SelectSingleNode("system.net/mailSettings/smtp");
		Assert.Equal("help@example.com", smtp.GetAttribute("from"));
		Assert.Equal("mail.example", ((XmlElement)smtp["network"]).GetAttribute("host"));
		// Port 25 appears although no parameter supplies it.
		Assert.Equal("25", ((XmlElement)smtp["network"]).GetAttribute("port"));

		XmlElement ad = c["ADSection"];
		Assert.Equal("DataProtectionConfigurationProvider", ad.GetAttribute("configProtectionProvider"));
		// ADSection is stored encrypted; decrypting it with the same DPAPI provider proves it
		// round-trips on this machine.
		XmlNode plain = new ProtectedDataConfigurationProvider().Decrypt(ad["EncryptedData"]);
		XmlElement entry = (XmlElement)plain.SelectSingleNode("AdConnStrCollection/add");
		Assert.Equal("ALRADEX", entry.GetAttribute("name"));
		// Built as adserver;addn;users, with the spaces around each user removed.
		Assert.Equal("ad.example;dc=example;user1;user2", entry.GetAttribute("adconnstr"));

		XmlElement g = (XmlElement)c.SelectSingleNode("webclass/mcGlobals");
		Assert.Equal("www.example", g.GetAttribute("rootSite"));
		Assert.Equal("C:\\Inetpub\\wwwroot", g.GetAttribute("rootDir"));
		Assert.Equal("SCHOOL", g.GetAttribute("rootOrg"));
		Assert.Equal("video.example", g.GetAttribute("videoSite"));
		Assert.Equal("/video", g.GetAttribute("videoDir"));
		Assert.Equal("/ftp", g.GetAttribute("ftpRoot"));
		Assert.Equal("chat.example", g.GetAttribute("chatSite"));
		Assert.Equal("help@example.com", g.GetAttribute("helpMail"));

		// Uninstall gets no parameters, yet must remove the vdir and app pool created above.
		Assert.Equal(0, InstallerHost.Run(new[] { "uninstall", work }));
		Assert.False(HasChild("IIS://Localhost/W3SVC/1/ROOT", "mc"));
		Assert.False(HasChild("IIS://Localhost/W3SVC/AppPools", "mathclassAppPool"));
		Directory.Delete(work, true);
	}

	[Fact]
	public void MissingTargetSiteFailsInstall()
	{
		string work = Work();
		StringWriter output = new StringWriter();
		TextWriter saved = Console.Out;
		// Output is captured to check the message and restored in finally so later tests still
		// print.
		Console.SetOut(output);
		try
		{
			Assert.Equal(1, InstallerHost.Run(Args("install", work)));
		}
		finally
		{
			Console.SetOut(saved);
		}
		Assert.Contains("IIS Site Name Not Specified!", output.ToString());
		// A refused install must leave no app pool behind.
		Assert.False(HasChild("IIS://Localhost/W3SVC/AppPools", "mathclassAppPool"));
		Directory.Delete(work, true);
	}

	static FieldInfo Static(string name)
	{
		return typeof(SetupAction).GetField(name, BindingFlags.Static | BindingFlags.NonPublic);
	}

	static void GetUserInput(string aduser, string addomain, string targetdir)
	{
		InstallContext context = new InstallContext();
		context.Parameters["targetvdir"] = "mc";
		context.Parameters["targetdir"] = targetdir;
		context.Parameters["aduser"] = aduser;
		context.Parameters["adserver"] = "ad1";
		context.Parameters["addn"] = "dc=x";
		context.Parameters["addomain"] = addomain;
		// getUserInput is private and static; it writes its results into static fields read back
		// through Static.
		typeof(SetupAction).GetMethod("getUserInput", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { context });
	}

	[Fact]
	public void UserInputRules()
	{
		// Without ';' in addomain rootOrg is empty, and webRoot drops the trailing "\mc\".
		GetUserInput(" u1 ;u2 ", "DOM", "D:\\sites\\www\\mc\\");
		Assert.Equal("ad1;dc=x;u1;u2", Static("adStr").GetValue(null));
		Assert.Equal("DOM", Static("adName").GetValue(null));
		Assert.Equal("", Static("rootOrg").GetValue(null));
		Assert.Equal("D:\\sites\\www", Static("webRoot").GetValue(null));

		// Domain parts are trimmed, and only the final "mc" segment is removed from the path.
		GetUserInput("u1", " DOM ; ORG ", "C:\\a\\mc\\b\\mc\\");
		Assert.Equal("DOM", Static("adName").GetValue(null));
		Assert.Equal("ORG", Static("rootOrg").GetValue(null));
		Assert.Equal("C:\\a\\mc\\b", Static("webRoot").GetValue(null));
	}
}
