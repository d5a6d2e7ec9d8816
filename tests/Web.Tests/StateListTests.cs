/*
 * Copies the bundled "site" folder into a fresh temp directory, renders Default.aspx through an
 * in-process ASP.NET host, and checks the state and province select markup.
 */
using System;
using System.IO;
using Xunit;

public class StateListTests
{
	[Fact]
	public void PageRendersStateListSelect()
	{
		string root = Path.Combine(Path.GetTempPath(), "statelist-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(root);
		foreach (string f in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "site")))
			File.Copy(f, Path.Combine(root, Path.GetFileName(f)));
		try
		{
			string html = AspNetHost.Create(root).Render("Default.aspx", "");
			Assert.Contains("<select name=\"States$US_CAN\" id=\"States_US_CAN\">", html);
			Assert.Contains("<option value=\"TX\">Texas</option>", html);
			Assert.Contains("<option value=\"QC\">Quebec</option>", html);
		}
		finally
		{
			// Deletes the copied site recursively, even when rendering or an assertion fails.
			Directory.Delete(root, true);
		}
	}
}
