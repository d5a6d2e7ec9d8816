/*
 * Tests drive the screenshot form FormTest and the static ScreenCapture helper in-process. They
 * read private fields and invoke private handlers by reflection, so argument parsing, size
 * clamping, file output and button state are checked without user input. A typical test parses
 * arguments with parseArgs, calls setSizes, invokes CaptureSelection, and then polls the status
 * label or the file system, pumping messages while the capture completes. All tests share the
 * "screen" collection with SelectWindowTests, so they never run alongside each other.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ALRADEX;
using Xunit;

// The form reads and writes static size limits, so these tests run one at a time.
[CollectionDefinition("screen", DisableParallelization = true)]
public class ScreenCollection { }

[Collection("screen")]
public class ScreenShotTests
{
	/// <summary>
	/// Reads a private instance field by name; a misspelt or renamed field gives a null FieldInfo
	/// and a NullReferenceException instead of a clear assertion failure.
	/// </summary>
	static object Field(FormTest f, string name)
	{
		return typeof(FormTest).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f);
	}

	/// <summary>
	/// Calls a private handler with a null sender and empty EventArgs, which fits only methods with
	/// the (object, EventArgs) shape of a WinForms event handler.
	/// </summary>
	static void Call(FormTest f, string name)
	{
		typeof(FormTest).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(f, new object[] { null, EventArgs.Empty });
	}

	/// <summary>
	/// Puts a GUID in "N" form (32 hex digits, no dashes) between "shot-" and the suffix, so
	/// repeated runs never reuse a file; an empty suffix gives a path with no extension.
	/// </summary>
	static string Temp(string name)
	{
		return Path.Combine(Path.GetTempPath(), "shot-" + Guid.NewGuid().ToString("N") + name);
	}

	[Fact]
	public void SaveAndDelayFlagsAreTakenFromTheEnd()
	{
		using (FormTest f = new FormTest())
		{
			// With "-t250" and "-s" after the name and format, the delay becomes 250, saving is
			// on, and the path is the name plus the format's extension.
			Assert.True(f.parseArgs(new[] { "out", "png", "-t250", "-s" }));
			Assert.Equal(250, Field(f, "timerDelay"));
			Assert.Equal(true, Field(f, "saveFlag"));
			Assert.Equal("out.png", Field(f, "path"));
		}
		using (FormTest f = new FormTest())
		{
			// A "-t" with non-numeric text leaves the delay at 1, no "-s" leaves saving off, and
			// with no format given the path ends in ".jpg".
			Assert.True(f.parseArgs(new[] { "out", "-tx" }));
			Assert.Equal(1, Field(f, "timerDelay"));
			Assert.Equal(false, Field(f, "saveFlag"));
			Assert.Equal("out.jpg", Field(f, "path"));
		}
	}

	[Fact]
	public void PositionalArgumentCountIsChecked()
	{
		using (FormTest f = new FormTest())
		{
			// No positional values, or only a flag, fail; seven positional values fail, while six
			// positional values followed by a flag pass.
			Assert.False(f.parseArgs(new string[0]));
			Assert.False(f.parseArgs(new[] { "-s" }));
			Assert.False(f.parseArgs(new[] { "a", "png", "1", "2", "3", "4", "5" }));
			Assert.True(f.parseArgs(new[] { "a", "png", "10", "20", "3", "4", "-t5" }));
		}
	}

	[Fact]
	public void FormatRules()
	{
		using (FormTest f = new FormTest())
		{
			// In "jpg90" the digits after "jpg" set the quality to 90; the extension follows the
			// format, and an unknown format such as "xyz" makes parsing fail.
			Assert.True(f.parseArgs(new[] { "pic", "jpg90" }));
			Assert.Equal(90, Field(f, "jpgQuality"));
			Assert.Equal(ImageFormat.Jpeg, Field(f, "fmt"));
			Assert.Equal("pic.jpg", Field(f, "path"));
			Assert.True(f.parseArgs(new[] { "pic", "bmp" }));
			Assert.Equal(ImageFormat.Bmp, Field(f, "fmt"));
			Assert.Equal("pic.bmp", Field(f, "path"));
			Assert.False(f.parseArgs(new[] { "pic", "xyz" }));
		}
	}

	[Fact]
	public void SizeIsClampedToWorkingArea()
	{
		Rectangle area = Screen.PrimaryScreen.WorkingArea;
		using (FormTest f = new FormTest())
		{
			// A width of 100000 is clamped to the working-area width, while 50 fits and is kept;
			// getWidth and getHeight are static and read limits left by the last parseArgs.
			Assert.True(f.parseArgs(new[] { "a", "png", "100000", "50" }));
			Assert.Equal(area.Width, FormTest.getWidth(int.MaxValue));
			Assert.Equal(50, FormTest.getHeight(int.MaxValue));
			// Non-numeric "w" and "h" give the full working area, so getHeight(int.MaxValue)
			// returns its height.
			Assert.True(f.parseArgs(new[] { "a", "png", "w", "h" }));
			Assert.Equal(area.Height, FormTest.getHeight(int.MaxValue));
		}
	}

	[Fact]
	public void CaptureWritesImageOfRequestedSizeAndFormat()
	{
		string path = Temp(".jpg");
		// Captures a 120x80 region at origin 0,0 as JPEG with quality 90; the file is decoded
		// again so RawFormat reports its real encoding, not its extension.
		ScreenCapture.capture(120, 80, IntPtr.Zero, 0, 0, path, ImageFormat.Jpeg, 1, true, 90, true);
		using (Image image = Image.FromFile(path))
		{
			Assert.Equal(new Size(120, 80), image.Size);
			Assert.Equal(ImageFormat.Jpeg, image.RawFormat);
		}
		// Besides the named file, this call must leave exactly one more file, named the path's
		// stem plus an underscore and any suffix.
		string[] kept = Directory.GetFiles(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path) + "_*.jpg");
		Assert.Single(kept);
		path = Temp(".png");
		// A 30x40 region offset by 5,5, saved as PNG.
		ScreenCapture.capture(30, 40, IntPtr.Zero, 5, 5, path, ImageFormat.Png, 1, false, 80, true);
		using (Image image = Image.FromFile(path))
		{
			Assert.Equal(new Size(30, 40), image.Size);
			Assert.Equal(ImageFormat.Png, image.RawFormat);
		}
	}

	[Fact]
	public void FailedCaptureIsShownAndReturnsToReady()
	{
		using (FormTest f = new FormTest())
		using (System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer())
		{
			// The path points into a folder that does not exist, so saving the capture fails.
			Assert.True(f.parseArgs(new[] { Temp("/missing/shot"), "png", "200", "150", "-t10" }));
			f.setSizes();
			// The error is shown in a message box, which this timer closes.
			bool shown = false;
			closer.Interval = 100;
			closer.Tick += delegate
			{
				// Any open form other than the test form is taken to be the message box; OpenForms
				// needs Cast because it is a non-generic collection.
				Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(open => open != f);
				if (box != null)
				{
					shown = true;
					box.Close();
				}
			};
			closer.Start();
			Call(f, "CaptureSelection");
			// Polls up to 100 times with 50 ms sleeps, about 5 seconds, pumping messages so the
			// closing timer ticks and the form can reset its status.
			for (int i = 0; i < 100 && ((ToolStripLabel)Field(f, "LabelStatus")).Text != "Ready to capture."; i++)
			{
				Application.DoEvents();
				Thread.Sleep(50);
			}
			Assert.Equal("Ready to capture.", ((ToolStripLabel)Field(f, "LabelStatus")).Text);
			Assert.True(shown);
		}
	}

	[Fact]
	public void CaptureModeSwitchesButtonsAndRestartTurnsThemBack()
	{
		// An empty suffix means the capture writes to this path plus ".png".
		string path = Temp("");
		using (FormTest f = new FormTest())
		{
			Assert.True(f.parseArgs(new[] { path, "png", "200", "150", "-t10" }));
			f.setSizes();
			Call(f, "CaptureSelection");
			Assert.False(((ToolStripButton)Field(f, "ButtonCapture")).Enabled);
			Assert.False(((ToolStripButton)Field(f, "ButtonCaptureFullScreen")).Enabled);
			Assert.False(((ToolStripButton)Field(f, "ButtonCaptureWindow")).Enabled);
			Assert.True(((ToolStripButton)Field(f, "ButtonRestart")).Enabled);
			Assert.Equal("Image capturing.", ((ToolStripLabel)Field(f, "LabelStatus")).Text);
			// Sleeps without pumping messages, yet the file still appears, so writing it does not
			// wait on the UI thread.
			for (int i = 0; i < 100 && !File.Exists(path + ".png"); i++)
				Thread.Sleep(50);
			Assert.True(File.Exists(path + ".png"));

			// The capture buttons stay off until the running capture has ended.
			Call(f, "doRestart");
			Assert.False(((ToolStripButton)Field(f, "ButtonCapture")).Enabled);
			// Messages are pumped here because the buttons come back on only once the end of the
			// capture is handled on the UI thread.
			for (int i = 0; i < 100 && !((ToolStripButton)Field(f, "ButtonCapture")).Enabled; i++)
			{
				Application.DoEvents();
				Thread.Sleep(50);
			}
			Assert.True(((ToolStripButton)Field(f, "ButtonCapture")).Enabled);
			Assert.False(((ToolStripButton)Field(f, "ButtonRestart")).Enabled);
			Assert.Equal("Ready to capture.", ((ToolStripLabel)Field(f, "LabelStatus")).Text);
		}
	}
}
