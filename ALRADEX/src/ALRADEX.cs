/*
 * Provides a dialog for choosing a top-level window, plus the About and Help dialogs and the
 * program entry point. Main builds a FormTest and passes it the command-line arguments. If they
 * parse, it reads standard input one byte at a time without blocking and runs the form; a 'q' byte
 * or end of input closes the form on its UI thread. FormSelectWindow fills its list when shown and
 * again on Refresh. Choosing an entry stores that window's handle and screen bounds in public
 * fields and sets DialogResult to OK for the caller to read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace ALRADEX
{
    /// <summary>
    /// CaptureMode
    /// </summary>
    public enum CaptureMode
    {
        Unknown = 0,
        ReadyToCapture = 1,
        Capturing = 2,
        Captured = 3
    }

    /// <summary>
    /// FormSelectWindow
    /// </summary>
    public class FormSelectWindow : Form
    {
        /// <summary>
        /// WindowItem
        /// </summary>
        private class WindowItem
        {
            /// <summary>
            /// Handle of the listed window; CaptureSelectedWindow measures it and stores it in
            /// capturedWnd.
            /// </summary>
            public IntPtr hWnd;
            public string title;

            public WindowItem(IntPtr hWnd, string title)
            {
                this.hWnd = hWnd;
                this.title = title;
            }

            /// <summary>
            /// The ListBox displays each item through ToString, so the list shows the title with
            /// its size and position.
            /// </summary>
            public override string ToString()
            {
                return this.title;
            }
        }

        private const int COMBINED_PRINTFLAGS = PRF_CHILDREN | PRF_CLIENT | PRF_NON_CLIENT;

        // Drawing flags.
        private const int PRF_CHILDREN = 0x00000010;
        private const int PRF_CLIENT = 0x00000004;
        private const int PRF_NON_CLIENT = 0x00000002;

        /// <summary>
        /// Message sent to the window when the drawing is to be done.
        /// </summary>
        private const int WM_PRINT = 0x0317;

        /// <summary>
        /// DLL file to load for the PrintWindow method.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool PrintWindow(IntPtr hWnd, IntPtr hdc, int nFlags);

        private ListBox ListBoxWindows;
        private const int MAXTITLE = 255;
        /// <summary>
        /// Rebuilt on every FillWindowList. EnumWindowsProc collects every candidate here before
        /// the shell, dialog and parent windows are filtered out.
        /// </summary>
        private ArrayList lbItems;
        public Image fCapturedImage;
        /// <summary>
        /// Screen rectangle of the chosen window, read by the caller after a DialogResult of OK.
        /// </summary>
        public Rectangle captureBounds;
        public IntPtr capturedWnd;
        /// <summary>
        /// Left as IntPtr.Zero by the parameterless constructor, so then only the shell window and
        /// this dialog are excluded.
        /// </summary>
        private IntPtr parentWnd;

        /// <summary>
        /// FormSelectWindow
        /// </summary>
        public FormSelectWindow(IntPtr parentWnd)
        {
            this.parentWnd = parentWnd;
            InitializeComponent();
        }

        /// <summary>
        /// FormSelectWindow
        /// </summary>
        public FormSelectWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// CaptureSelectedWindow
        /// </summary>
        private void CaptureSelectedWindow(IntPtr hWnd)
        {
            FormTest.RECT r = new FormTest.RECT();

            // If measuring fails, the user is told and nothing is recorded; DialogResult is not
            // changed here.
            if (FormTest._GetWindowRect(hWnd, ref r) == false)
            {
                MessageBox.Show(this, "An error occured while measuring the selected window.", this.Text,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                // The raw size is right minus left and bottom minus top, so Left 100 and Right 740
                // give 640 before FormTest.getWidth is applied.
                var w = FormTest.getWidth(r.Right - r.Left);
                var h = FormTest.getHeight(r.Bottom - r.Top);

                this.captureBounds = new Rectangle(r.Left, r.Top, w, h);
                this.capturedWnd = hWnd;
                // Setting DialogResult while the form is shown with ShowDialog ends the dialog, so
                // captureBounds and capturedWnd must be set first.
                this.DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// ButtonCapture_Click
        /// </summary>
        private void ButtonCapture_Click(object sender, EventArgs e)
        {
            WindowItem wi = ListBoxWindows.SelectedItem as WindowItem;

            if (wi == null)
            {
                // An empty list and a list with no selection get different messages.
                if (ListBoxWindows.Items.Count == 0)
                {
                    MessageBox.Show(this, "There are no windows to capture.", this.Text,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show(this, "Please select a window to capture.", this.Text,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                this.CaptureSelectedWindow(wi.hWnd);
            }
        }

        /// <summary>
        /// delegate
        /// </summary>
        private delegate bool EnumDelegate(IntPtr hWnd, int lParam);

        /// <summary>
        /// FillWindowList
        /// </summary>
        private void FillWindowList()
        {
            // A fresh list each call keeps Refresh from collecting windows twice.
            this.lbItems = new ArrayList();
            ListBoxWindows.BeginUpdate();
            EnumDelegate filter = new EnumDelegate(EnumWindowsProc);

            // Fill List
            if (!_EnumDesktopWindows(IntPtr.Zero, filter, IntPtr.Zero))
            {
                int errorCode = Marshal.GetLastWin32Error();
                string errorMsg = string.Format("EnumDesktopWindows failed with code {0}.", errorCode);
                throw new Exception(errorMsg);
            }

            foreach (WindowItem wi in lbItems)
            {
                // The shell window, this dialog and the parent window are left out of the list.
                if (wi.hWnd != _GetShellWindow() && wi.hWnd != this.Handle && wi.hWnd != parentWnd)
                    ListBoxWindows.Items.Add(wi);
            }
            ListBoxWindows.EndUpdate();
        }

        /// <summary>
        /// EnumWindowsProc
        /// </summary>
        private bool EnumWindowsProc(IntPtr hWnd, int lParam)
        {
            WINDOWINFO wi = new WINDOWINFO();
            int status = GetWindowInfo(hWnd, ref wi);
            // visible and not minimized
            bool visibleWindow = (wi.dwStyle & 0x30000000u) == 0x10000000u;
            string wt = GetWindowText(hWnd);

            // A window is listed only when it has a non-empty title and GetWindowInfo returned 1.
            if (wt != "" && (status == 1) && visibleWindow)
            {
                // Builds a label such as "Editor [800 x 600 at (10, 20)]" from the outer window
                // rectangle.
                string winDetails = (wi.rcWindow.Right - wi.rcWindow.Left) + " x " +
                    (wi.rcWindow.Bottom - wi.rcWindow.Top) + " at (" +
                    wi.rcWindow.Left + ", " + wi.rcWindow.Top + ")";

                lbItems.Add(new WindowItem(hWnd, wt + " [" + winDetails + "]"));
            }
            // Returning true keeps the enumeration going over every remaining window.
            return (true);
        }

        /// <summary>
        /// EnumDesktopWindows
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "EnumDesktopWindows", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool _EnumDesktopWindows(IntPtr hDesktop,
            EnumDelegate lpEnumCallbackFunction, IntPtr lParam);


        /// <summary>
        /// structure
		/// http://msdn.microsoft.com/en-us/library/windows/desktop/ms632609(v=vs.85).aspx 
        /// </summary>
        public struct WINDOWINFO {
	        /// <summary>
	        /// Must hold the structure's size before GetWindowInfo is called; the public wrapper
	        /// sets it.
	        /// </summary>
	        public UInt32 cbSize;
	        public ALRADEX.FormTest.RECT rcWindow;
	        public ALRADEX.FormTest.RECT rcClient;
	        public UInt32 dwStyle;
	        public UInt32 dwExStyle;
	        public UInt32 dwWindowStatus;
	        public UInt32 cxWindowBorders;
	        public UInt32 cyWindowBorders;
	        public UInt16 atomWindowType;
	        public UInt16 wCreatorVersion;
        };

        /// <summary>
        /// _GetWindowInfo
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowInfo", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int _GetWindowInfo(IntPtr hWnd, ref WINDOWINFO wi);

        /// <summary>
        /// GetWindowInfo
        /// </summary>
        public static int GetWindowInfo(IntPtr hWnd, ref WINDOWINFO wi)
        {
            // Marshal.SizeOf gives the unmanaged layout size, which GetWindowInfo expects in
            // cbSize.
            wi.cbSize = (uint)Marshal.SizeOf(wi);
            return _GetWindowInfo(hWnd, ref wi);
        }

        /// <summary>
        /// GetWindowText
        /// </summary>
        public static string GetWindowText(IntPtr hWnd)
        {
            StringBuilder title = new StringBuilder(MAXTITLE);
            int titleLength = FormTest._GetWindowText(hWnd, title, title.Capacity + 1);
            // Setting Length to the returned count trims the builder to the characters actually
            // copied; a count of zero gives the empty string that EnumWindowsProc rejects.
            title.Length = titleLength;

            return title.ToString();
        }

        [DllImport("USER32.DLL", EntryPoint = "GetShellWindow")]
        private static extern IntPtr _GetShellWindow();


        /// <summary>
        /// InitializeComponent
        /// </summary>
        private void InitializeComponent()
        {
            this.ListBoxWindows = new System.Windows.Forms.ListBox();
            Label labelSelect = new Label();
            Button buttonCancel = new Button();
            Button ButtonCapture = new Button();
            Button lButtonRefresh = new Button();
            this.SuspendLayout();

            // labelSelect
            labelSelect.AutoSize = true;
            labelSelect.Location = new System.Drawing.Point(13, 13);
            labelSelect.Name = "LabelSelect";
            labelSelect.Size = new System.Drawing.Size(141, 13);
            labelSelect.TabIndex = 0;
            labelSelect.Text = "&Select a window to capture:";

            // buttonCancel
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Location = new System.Drawing.Point(341, 182);
            buttonCancel.Name = "ButtonCancel";
            buttonCancel.Size = new System.Drawing.Size(75, 23);
            buttonCancel.TabIndex = 4;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;

            // ButtonCapture
            ButtonCapture.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            ButtonCapture.Location = new System.Drawing.Point(260, 182);
            ButtonCapture.Name = "ButtonCapture";
            ButtonCapture.Size = new System.Drawing.Size(75, 23);
            ButtonCapture.TabIndex = 3;
            ButtonCapture.Text = "Capture";
            ButtonCapture.UseVisualStyleBackColor = true;
            ButtonCapture.Click += new System.EventHandler(this.ButtonCapture_Click);

            // lButtonRefresh
            lButtonRefresh.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            lButtonRefresh.Location = new System.Drawing.Point(12, 182);
            lButtonRefresh.Name = "lButtonRefresh";
            lButtonRefresh.Size = new System.Drawing.Size(75, 23);
            lButtonRefresh.TabIndex = 2;
            lButtonRefresh.Text = "&Refresh";
            lButtonRefresh.UseVisualStyleBackColor = true;
            lButtonRefresh.Click += new System.EventHandler(this.lButtonRefresh_Click);

            // ListBoxWindows
            ListBoxWindows.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            ListBoxWindows.FormattingEnabled = true;
            ListBoxWindows.Location = new System.Drawing.Point(12,29);
            ListBoxWindows.Name = "ListBoxWindows";
            ListBoxWindows.Size = new System.Drawing.Size(404, 134);
            ListBoxWindows.TabIndex = 1;
            ListBoxWindows.DoubleClick += new System.EventHandler(this.ListBoxWindows_DoubleClick);

            //  this
            this.AcceptButton = ButtonCapture;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = buttonCancel;
            this.ClientSize = new System.Drawing.Size(428, 215);
            this.ControlBox = false;
            this.Controls.Add(lButtonRefresh);
            this.Controls.Add(ButtonCapture);
            this.Controls.Add(buttonCancel);
            this.Controls.Add(ListBoxWindows);
            this.Controls.Add(labelSelect);
            this.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(270, 150);
            this.Name = "FormSelectWindow";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Capture a window";
            this.ResumeLayout(false);
            this.PerformLayout();
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// lButtonRefresh_Click
        /// </summary>
        private void lButtonRefresh_Click(object sender, EventArgs e)
        {
            // FillWindowList only appends, so the old entries are cleared first.
            ListBoxWindows.Items.Clear();
            FillWindowList();
        }

        /// <summary>
        /// ListBoxWindows_DoubleClick
        /// </summary>
        private void ListBoxWindows_DoubleClick(object sender, EventArgs e)
        {
            // A double-click runs the same selection checks as the Capture button.
            ButtonCapture_Click(null, EventArgs.Empty);
        }

        /// <summary>
        /// OnShown
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Filling the list here, once the form is shown, means this.Handle refers to the
            // dialog's own window when it is excluded.
            FillWindowList();
        }
    }

    /// <summary>
    /// FormInfo
    /// </summary>
    public class FormInfo : Form
    {
        /// <summary>
        /// Stays null unless components are added; Dispose checks for that.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// FormInfo
        /// </summary>
        public FormInfo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Dispose
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer implementation

        /// <summary>
        /// Necessary method for the Designer to work. Do not modify the contents
        /// of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            Label labelCredits = new Label();
            LinkLabel linkBlog = new LinkLabel();
            Button buttonClose = new Button();
            this.SuspendLayout();

            // labelCredits
            labelCredits.Location = new System.Drawing.Point(2, 11);
            labelCredits.Name = "credits";
            labelCredits.Size = new System.Drawing.Size(300, 26);
            labelCredits.TabIndex = 0;
            labelCredits.Text = "This application is based on the \"Screen Capture 2\"\ntool by Alex Sample";
            labelCredits.TextAlign = System.Drawing.ContentAlignment.TopCenter;

            // linkBlog
            linkBlog.AutoSize = true;
            linkBlog.Location = new System.Drawing.Point(71, 44);
            linkBlog.Name = "LinkBlog";
            linkBlog.Size = new System.Drawing.Size(162, 13);
            linkBlog.TabIndex = 1;
            linkBlog.TabStop = true;
            linkBlog.Text = "http://alexsample.example";
            linkBlog.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            linkBlog.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkBlog_LinkClicked);

            // buttonClose
            buttonClose.DialogResult = DialogResult.OK;
            buttonClose.Location = new System.Drawing.Point(120, 60);
            buttonClose.Name = "ButtonClose";
            buttonClose.Size = new System.Drawing.Size(75, 23);
            buttonClose.TabIndex = 2;
            buttonClose.Text = "&Close";
            buttonClose.UseVisualStyleBackColor = true;

            // FormInfo
            this.AcceptButton = buttonClose;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = buttonClose;
            this.ClientSize = new System.Drawing.Size(320, 93);
            this.ControlBox = false;
            this.Controls.Add(buttonClose);
            this.Controls.Add(labelCredits);
            this.Controls.Add(linkBlog);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormInfo";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "About";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// LinkBlog_LinkClicked
        /// </summary>
        private void LinkBlog_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opens the address shown in the link label.
            Process.Start("http://alexsample.example/");
        }
    }

    /// <summary>
    /// FormHelp
    /// </summary>
    public class FormHelp : Form
    {
        /// <summary>
        /// FormHelp
        /// </summary>
        public FormHelp()
        {
            InitializeComponent();
        }

        /// <summary>
        /// makeLabel
        /// </summary>
        private Label makeLabel(String text, String name, bool isTitle, int lines, ref int y)
        {
            Label labelTemp = new Label();
            if (isTitle)
            {
                labelTemp.Font = new Font("Tahoma", 8.0f, FontStyle.Italic | FontStyle.Bold, GraphicsUnit.Point, 0);
            }
            labelTemp.Location = new System.Drawing.Point(15, y);
            labelTemp.Name = name;
            // Each text line is 13 pixels high. The horizontal position is always 15.
            labelTemp.Size = new System.Drawing.Size(400, lines * 13);
            labelTemp.Text = text;
            labelTemp.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            // Titles advance y by 15 pixels per line and body text by 21. Starting at 25, the help
            // layout gives 40, 103, 118, 160, 175 and 217; the Close button then sits at y 242 and
            // x (430 - 75) / 2 = 177, and the client height is 292.
            y += lines * (13 + (isTitle ? 2 : 8));
            return labelTemp;
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        private void InitializeComponent()
        {
            int y = 25;
            int width = 430;

            StringBuilder sb = new StringBuilder("");
            Button buttonClose = new Button();
            this.SuspendLayout();

            this.Controls.Add(makeLabel("Capture Selection button", "Selection", true, 1, ref y));
            sb.Append("Part of the screen framed by the red outlines of the ");
            sb.Append("capture tool will be transmitted. If the active window ");
            sb.Append("is changed from Window A to Window B, the part of Window B "); 
            sb.Append("will be transmitted. ");
            this.Controls.Add(makeLabel(sb.ToString(), "hSelection", false, 3, ref y));

            this.Controls.Add(makeLabel("Capture Active Window button", "ActiveWindow", true, 1, ref y));
            sb = new StringBuilder("");
            sb.Append("The screen will be transmitted. If you change the active window "); 
            sb.Append("from Window A to Window B, Window B will be transmitted. "); 
            this.Controls.Add(makeLabel(sb.ToString(), "hactw", false, 2, ref y));

            this.Controls.Add(makeLabel("Capture Selected Window button", "SelectedWindow", true, 1, ref y));
            sb = new StringBuilder("");
            sb.Append("The selected window will be transmitted independent of what "); 
            sb.Append("the active window is. ");
            this.Controls.Add(makeLabel(sb.ToString(), "hselw", false, 2, ref y));


            // buttonClose
            buttonClose.DialogResult = DialogResult.OK;
            buttonClose.Location = new System.Drawing.Point((width - 75) / 2, y = y + 25);
            buttonClose.Name = "ButtonClose";
            buttonClose.Size = new System.Drawing.Size(75, 23);
            buttonClose.TabIndex = 0;
            buttonClose.Text = "&Close";
            buttonClose.UseVisualStyleBackColor = true;

            // FormHelp
            this.AcceptButton = buttonClose;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = buttonClose;
            this.ClientSize = new System.Drawing.Size(width, y + 50);
            this.ControlBox = false;
            this.Controls.Add(buttonClose);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormHelp";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Help";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

    /// <summary>
    /// program
    /// </summary>
    static class Program
    {

        /// <summary>
        /// buffer
        /// </summary>
        public static byte[] buffer = new byte[1];

        /// <summary>
        /// Shared by Main and inputCallBack. The callback runs off the UI thread, so it reaches the
        /// form only through Invoke.
        /// </summary>
        static FormTest f1;

        public static System.IO.Stream inputStream;

        /// <summary>
        /// inputCallBack
        /// </summary>
        public static void inputCallBack(IAsyncResult asyncResult)
        {
            // EndRead returns 0 when standard input reaches its end.
            int n = inputStream.EndRead(asyncResult);
            if (n > 0)
            {
                // Any byte other than 'q' starts the next one-byte read, so input is polled
                // continuously without blocking the UI.
                if (buffer[0] != 'q')
                {
                    inputStream.BeginRead(Program.buffer, 0, 1, 
                                new System.AsyncCallback(Program.inputCallBack),
                                null);
                }
                else
                {
                    // Invoke runs Close and Exit on the form's thread, as Windows Forms requires.
                    f1.Invoke(new MethodInvoker(delegate { f1.Close(); Application.Exit(); }));
                }
            }
            else
            {
                // End of input shuts the application down the same way as 'q'.
                f1.Invoke(new MethodInvoker(delegate { f1.Close(); Application.Exit(); }));
            }
        }

        /// <summary>
        /// UnhandledExceptionHandler
        /// </summary>
        static void UnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs e)
        {
            // The handler only logs the exception. Whether the process ends is given by
            // IsTerminating, not by this handler.
            Console.WriteLine("screenShot Unhandled Exception: {0}, IsTerminating = {1}", e.ExceptionObject.ToString(), e.IsTerminating);
        }

        /// <summary>
        /// Entry point
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Console.WriteLine("in main");

            // set the AppDomain unhandled exception handler
            AppDomain currentDomain = AppDomain.CurrentDomain;
            // Registered before any form is created, so exceptions raised during startup are
            // logged too.
            currentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledExceptionHandler);

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Set globally before FormTest is constructed, so its tool strips are created with
            // this renderer.
            ToolStripManager.Renderer = new CustomToolStripRenderer();
            f1 = new FormTest();

            // args
            if (f1.parseArgs(args))
            {
                // Reading standard input starts only after the arguments are accepted and before
                // the message loop runs.
                inputStream = Console.OpenStandardInput();
                inputStream.BeginRead(Program.buffer, 0, 1, 
                            new System.AsyncCallback(Program.inputCallBack),
                            null);
                f1.setSizes();
                Application.Run(f1);
            }
            else
            {
                // When the arguments are rejected, the form is closed and the message loop never
                // starts.
                f1.Close();
            }
        }
    }
}
