using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

public class AppTests
{
	static string Run(params string[] args)
	{
		Type app = Assembly.Load("App").GetType("App");
		StringWriter output = new StringWriter();
		TextWriter saved = Console.Out;
		Console.SetOut(output);
		try
		{
			app.GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { args });
		}
		finally
		{
			Console.SetOut(saved);
		}
		return output.ToString().Trim();
	}

	[Fact]
	public void PrintsAsManyHexDigitsAsAsked()
	{
		Assert.Matches(new Regex("^[0-9A-F]{32}$"), Run("32"));
		Assert.Matches(new Regex("^[0-9A-F]{128}$"), Run());
	}
}
