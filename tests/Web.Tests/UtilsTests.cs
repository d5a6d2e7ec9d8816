/*
 * Exercises the static helpers in utils and debugUtils: typed conversion with defaults, choosing
 * between form and query values, stored-procedure command setup, mail sending, and debug login
 * cookies. Mail goes to a local SMTP receiver, and debug login is checked both directly and inside
 * a hosted site. Each test first runs WebDomain.Setup so that System.Web configuration reads work.
 */
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using System.Web.Security;
using ALRADEX.Utilities;
using Xunit;

public class UtilsTests
{
	public UtilsTests() { WebDomain.Setup(); }

	[Fact]
	public void TypedConversions()
	{
		// The target type comes from the default argument; unparsable or null input returns that
		// default.
		Assert.Equal(42, utils.convertVar("42", 7));
		Assert.Equal(7, utils.convertVar("forty", 7));
		Assert.Equal(7, utils.convertVar<int>(null, 7));
		Assert.Equal("abc", utils.convertVar<string>("abc", null));
		Assert.True(utils.getRequestVar("true", false));
		Assert.Equal(2.5, utils.getRequestVar("x", 2.5));
		Assert.Equal(3, utils.getRequestVar(null, 3));
		// With a third argument, null input gives that value (-1), bad text still gives the
		// default 3, and valid text parses.
		Assert.Equal(-1, utils.getRequestVar(null, 3, -1));
		Assert.Equal(3, utils.getRequestVar("bad", 3, -1));
		Assert.Equal(9, utils.getRequestVar("9", 3, -1));
	}

	[Fact]
	public void FormValueWinsOverQueryAndIsTrimmed()
	{
		// A non-null form value wins and is trimmed, so whitespace-only gives "" rather than
		// falling back; the query is used only when the form value is null, and the default is
		// returned untrimmed.
		Assert.Equal("form", utils.getRequestVar("v", " def ", " form ", "query"));
		Assert.Equal("", utils.getRequestVar("v", " def ", "  ", "query"));
		Assert.Equal("query", utils.getRequestVar("v", " def ", null, " query "));
		Assert.Equal(" def ", utils.getRequestVar("v", " def ", null, null));
	}

	[Fact]
	public void SprocCommandHasReturnValue()
	{
		var cmd = utils.createSprocCmd("getUser", null);
		Assert.Equal(CommandType.StoredProcedure, cmd.CommandType);
		Assert.Equal("getUser", cmd.CommandText);
		// Every command gets an Int "@ret" parameter with ReturnValue direction, which holds the
		// procedure's return code.
		Assert.Equal(ParameterDirection.ReturnValue, cmd.Parameters["@ret"].Direction);
		Assert.Equal(SqlDbType.Int, cmd.Parameters["@ret"].SqlDbType);
	}

	[Fact]
	public void SendMailUsesMailSettingsHost()
	{
		// The test passes only if the mail settings in the test config point at this loopback
		// port; the listener is started before sending so the connection is accepted.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 2526);
		listener.Start();
		try
		{
			Task<string> received = Task.Run(() => SmtpReceiver.Receive(listener));
			string ret = utils.SendMail("student@example.com", "help@example.com", "Help", "Subject line", "Body text\n", "Footer", true);
			// An empty return string means the send succeeded.
			Assert.Equal("", ret);
			string message = received.Result;
			Assert.Contains("RCPT TO:<student@example.com>", message);
			Assert.Contains("Cc: \"Help\" <help@example.com>", message);
			Assert.Contains("Subject: Subject line", message);
			// The body follows the first blank line and is Base64 UTF-8; decoded, it shows the
			// footer joined after a dashed line.
			string body = Regex.Split(message, "\r?\n\r?\n", RegexOptions.None)[1];
			body = Encoding.UTF8.GetString(Convert.FromBase64String(body.Trim()));
			Assert.Equal("Body text\n-------------------\nFooter", body);
		}
		finally
		{
			listener.Stop();
		}
	}

	[Fact]
	public void SendMailReportsUnreachableServer()
	{
		// No listener is running here, so the failure comes back as text rather than an exception.
		string ret = utils.SendMail("student@example.com", "help@example.com", "Help", "s", "b\n", "f", false);
		Assert.StartsWith("Sorry, the confirmation mail for this request could not be sent:</br>", ret);
	}

	[Fact]
	public void LoginDebugUserSetsFormsCookie()
	{
		// A fake HttpContext with an empty request lets loginDebugUser write its cookie outside a
		// web server; decrypting the ticket confirms the user name.
		HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
		debugUtils.loginDebugUser("debugger");
		HttpCookie cookie = HttpContext.Current.Response.Cookies[FormsAuthentication.FormsCookieName];
		Assert.Equal("debugger", FormsAuthentication.Decrypt(cookie.Value).Name);

		// On a site not compiled for debugging, a page calling it gets no forms cookie.
		string root = Path.Combine(Path.GetTempPath(), "login-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(root, "bin"));
		// The utilities assembly is copied into bin so the generated page can call it.
		File.Copy(typeof(debugUtils).Assembly.Location, Path.Combine(root, "bin", "ALRADEXUtilities.dll"));
		// The page prints the index of the forms cookie among the response cookies, so "-1" means
		// none was set.
		File.WriteAllText(Path.Combine(root, "web.config"), "<configuration><system.web><compilation debug=\"false\" /><authentication mode=\"Forms\" /></system.web></configuration>");
		File.WriteAllText(Path.Combine(root, "login.aspx"), "<%@ Page Language=\"C#\" %><% ALRADEX.Utilities.debugUtils.loginDebugUser(\"debugger\"); %>"
			+ "<%= Array.IndexOf(Response.Cookies.AllKeys, System.Web.Security.FormsAuthentication.FormsCookieName) %>");
		try
		{
			Assert.Equal("-1", AspNetHost.Create(root).Render("login.aspx", ""));
		}
		finally
		{
			Directory.Delete(root, true);
		}
	}
}
