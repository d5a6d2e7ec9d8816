using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

// RunMain redirects the one Console.Out, and the checkers print to it, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class AppTests
{
	/// <summary>
	/// Runs the Main of the program type named like its assembly and returns what it printed.
	/// </summary>
	public static string RunMain(string program, params string[] args)
	{
		Type app = Assembly.Load(program).GetType(program);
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
		Assert.Matches(new Regex("^[0-9A-F]{32}$"), RunMain("App", "32"));
		Assert.Matches(new Regex("^[0-9A-F]{128}$"), RunMain("App"));
	}
}
