/*
 * Reads the custom ADSection and mcGlobals configuration sections and a named connection string
 * from the test configuration. WebDomain.Setup runs first so that Mono reads the config through
 * System.Web. One test edits a loaded AD connection-string collection in memory only.
 */
using System.Configuration;
using System.Linq;
using ALRADEX.CustomWebConfig;
using ALRADEX.Utilities;
using Xunit;

public class ConfigSectionTests
{
	public ConfigSectionTests() { WebDomain.Setup(); }

	[Fact]
	public void SectionsReadFromConfig()
	{
		ADSection ad = ADSection.GetSection();
		Assert.True(ad.Enable);
		// Elements come back in file order, so index 1 is the second entry, "SCHOOL".
		Assert.Equal(new[] { "ALRADEX", "SCHOOL" }, ad.AdConnStrings.Cast<AdConnStrElement>().Select(e => e.Name));
		Assert.Equal("ad2.example;dc=school;t1", ad.AdConnStrings[1].ADConnStr);

		mcGlobals g = mcGlobals.GetSection();
		Assert.True(g.Enable);
		Assert.Equal("www.example", g.rootSite);
		Assert.Equal("C:\\www", g.rootDir);
		Assert.Equal("SCHOOL", g.rootOrg);
		Assert.Equal("video.example", g.videoSite);
		Assert.Equal("/video", g.videoDir);
		Assert.Equal("chat.example", g.chatSite);
		Assert.Equal("help@example.com", g.helpMail);
		Assert.Equal("", g.ftpRoot);
	}

	[Fact]
	public void LoadedCollectionChangesAtRunTime()
	{
		// OpenExeConfiguration returns an editable Configuration object; Save is never called, so
		// other tests still see the file's values.
		Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
		AdConnStrCollection c = ((ADSection)config.GetSection("ADSection")).AdConnStrings;
		c.Add(new AdConnStrElement { Name = "last", ADConnStr = "2" });
		// Add with an index inserts at that position, ahead of the elements already loaded.
		c.Add(0, new AdConnStrElement { Name = "first", ADConnStr = "1" });
		Assert.Equal(new[] { "first", "ALRADEX", "SCHOOL", "last" }, c.Cast<AdConnStrElement>().Select(e => e.Name));
		c.Clear();
		Assert.Empty(c);
	}

	[Fact]
	public void ConnectionStringByName()
	{
		Assert.Equal("data source=db;initial catalog=mcDB", utils.getConnectionString("mc"));
		// An unknown name yields an empty string rather than null or an exception.
		Assert.Equal("", utils.getConnectionString("missing"));
	}
}
