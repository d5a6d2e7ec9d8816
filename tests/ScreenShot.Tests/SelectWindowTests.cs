/*
 * Checks the window-picking dialog FormSelectWindow against a real borderless form shown at known
 * bounds. The private FillWindowList must list that form by title with its size and position.
 * Choosing it through the private capture handler must then close the dialog with OK and put the
 * same bounds in captureBounds.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ALRADEX;
using Xunit;

[Collection("screen")]
public class SelectWindowTests
{
	static object Field(FormSelectWindow f, string name)
	{
		return typeof(FormSelectWindow).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(f);
	}

	static void Call(FormSelectWindow f, string name, params object[] args)
	{
		typeof(FormSelectWindow).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(f, args);
	}

	[Fact]
	public void ListsTitledWindowAndPicksItsBounds()
	{
		using (Form probe = new Form())
		{
			probe.Text = "Probe Window";
			// With no border, the window's screen rectangle equals the Bounds set here, which the
			// expected list text relies on.
			probe.FormBorderStyle = FormBorderStyle.None;
			probe.StartPosition = FormStartPosition.Manual;
			probe.Bounds = new Rectangle(300, 200, 220, 130);
			probe.Show();
			// Pumps messages so the window is created and visible before the dialog enumerates
			// windows.
			for (int i = 0; i < 20; i++)
				Application.DoEvents();

			using (FormSelectWindow dialog = new FormSelectWindow())
			{
				Call(dialog, "FillWindowList");
				ListBox list = (ListBox)Field(dialog, "ListBoxWindows");
				// Single fails if no item, or more than one, starts with the title.
				object item = list.Items.Cast<object>().Single(o => o.ToString().StartsWith("Probe Window"));
				Assert.Equal("Probe Window [220 x 130 at (300, 200)]", item.ToString());

				list.SelectedItem = item;
				Call(dialog, "ButtonCapture_Click", null, EventArgs.Empty);
				Assert.Equal(DialogResult.OK, dialog.DialogResult);
				Assert.Equal(new Rectangle(300, 200, 220, 130), dialog.captureBounds);
			}
		}
	}
}
