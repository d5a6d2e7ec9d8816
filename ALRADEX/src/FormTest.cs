/*
 * Runs a topmost capture frame whose middle is cut out of the window region, so whatever lies
 * behind the hole shows through, while its colored border and bottom toolbar show the capture
 * state. parseArgs turns command-line arguments into the output path, image format, JPEG quality,
 * delay and save flag, and into the static width and height limits that setSizes, getWidth and
 * getHeight apply. Each capture button or tray menu item fills captureBounds and capturedWnd,
 * switches to the Capturing state and starts the BackgroundWorker, which calls
 * ScreenCapture.capture in a loop until cancellation is requested. Restart, quit and closing
 * request that cancellation, and the worker's completion handler puts the form back into the ready
 * state.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace ALRADEX
{
    public class FormTest : System.Windows.Forms.Form
    {
        /// <summary>
        /// Static limits on capture and form size, starting at the primary screen's working area.
        /// parseArgs can lower them, and setSizes, getWidth and getHeight read them, so limits
        /// parsed from the arguments reach the form only if parseArgs runs before setSizes.
        /// </summary>
        private static int maxwidth = Screen.PrimaryScreen.WorkingArea.Width;
        private static int maxheight = Screen.PrimaryScreen.WorkingArea.Height;

        private const int GW_HWNDNEXT = 2;
        private const int GW_HWNDPREV = 3;
        [StructLayout(LayoutKind.Sequential)] 
        public struct POINT {
            public int X;
            public int Y;
        }
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT {
            public int Left;        // x position of upper-left corner
            public int Top;         // y position of upper-left corner
            public int Right;       // x position of lower-right corner
            public int Bottom;      // y position of lower-right corner
        }

        /// <summary>
        /// Fraction of the maximum size used as the form's starting size in setSizes.
        /// </summary>
        private const double SCALE = 0.75;
        /// <summary>
        /// Window handle for the capture. The selection and screen captures set it to IntPtr.Zero,
        /// and a window picked in FormSelectWindow sets it to that window's handle.
        /// </summary>
        private IntPtr capturedWnd;
        /// <summary>
        /// Screen-coordinate rectangle handed to every ScreenCapture.capture call while the worker
        /// runs.
        /// </summary>
        private Rectangle captureBounds;

        [DllImport("user32.dll", EntryPoint = "WindowFromPoint")]
        private static extern IntPtr _WindowFromPoint(POINT pnt);
        [DllImport("user32.dll", EntryPoint = "GetWindowRect")]
        public static extern bool _GetWindowRect(IntPtr hWnd , ref RECT lpRect);

        [DllImport("user32.dll", EntryPoint = "GetWindowTextLength")]
        private static extern int _GetWindowTextLength(IntPtr hWnd);
        [DllImport("user32.dll", EntryPoint = "GetWindowText", CharSet=CharSet.Auto, SetLastError=true)]
        public static extern int _GetWindowText(IntPtr hWnd, System.Text.StringBuilder lpWindowText, int nMaxCount);

        public IntPtr CapturedWnd
        {
            get { return capturedWnd; }
        }

        public int captureWidth { get{return captureBounds.Width;} }
        public int captureHeight { get { return captureBounds.Height; } }

        private System.Windows.Forms.ToolStripMenuItem MenuItemOpen;
        private System.Windows.Forms.ToolStripMenuItem MenuItemCaptureFullScreen;
        private System.Windows.Forms.ToolStripMenuItem MenuItemCaptureWindow;
        private System.Windows.Forms.ToolStripMenuItem MenuItemRestart;
        private System.Windows.Forms.ToolStripMenuItem MenuItemHelp;
        private System.Windows.Forms.ToolStripMenuItem MenuItemInfo;
        private System.Windows.Forms.ToolStripMenuItem MenuItemQuit;
        private System.Windows.Forms.ToolStripSeparator MenuItemSeparator3;
        private System.Windows.Forms.ToolStripButton ButtonCapture;
        private System.Windows.Forms.ToolStripButton ButtonCaptureFullScreen;
        private System.Windows.Forms.ToolStripButton ButtonCaptureWindow;
        private System.Windows.Forms.ToolStripButton ButtonInfo;
        private System.Windows.Forms.ToolStripButton ButtonHelp;
        private System.Windows.Forms.ToolStripButton ButtonRestart;
        private System.Windows.Forms.ToolStripSeparator Separator3;
        private System.ComponentModel.IContainer components;
        private System.Drawing.Image fCapturedImage;
        private CaptureMode fCaptureMode;
        private Point fCurrentLocation;
        private Size fCurrentSize;
        private Size fDefaultMinimumSize;
        private Size fDefaultMaximumSize;
        private System.Windows.Forms.NotifyIcon IconCapture;
        private System.Windows.Forms.ToolStripLabel LabelSize;
        private System.Windows.Forms.ToolStripLabel LabelStatus;
        private System.Windows.Forms.ToolStrip StripBottom;
        private ImageFormat fmt;
        private BackgroundWorker bgw;	// usage of background worker as described in http://msdn.microsoft.com/en-us/library/waw3xexc.aspx

#region FormTest
        /// <summary>
        /// Output file path built by parseArgs from the first argument plus the format extension.
        /// It stays null until parseArgs has set it.
        /// </summary>
        private String path = null;
        /// <summary>
        /// JPEG quality passed to each capture. parseArgs replaces it with whatever integer follows
        /// "jpg" in the format argument.
        /// </summary>
        private int jpgQuality = 80;
        /// <summary>
        /// Delay passed to each capture call, set from a trailing -t argument (the usage text gives
        /// it in milliseconds).
        /// </summary>
        private int timerDelay = 1000;
        private bool saveFlag = false;

        /// <summary>
        /// The order of these steps matters: bgw is created inside InitializeComponent, so
        /// InitializeBackgroundWorker must run after it or it would dereference null. The defaults
        /// are read once the designer values are set, and SetCaptureMode then puts the form into
        /// its ready state.
        /// </summary>
        public FormTest(){
            InitializeComponent();
            InitializeBackgroundWorker();

            IconCapture.Visible = true;

            // ReadyToCapture and Captured restore these sizes later. fDefaultMaximumSize is still
            // Size.Empty until setSizes runs, and in WinForms an empty MaximumSize means no limit.
            fDefaultMinimumSize = MinimumSize;
            fCurrentSize = Size;
            fCurrentLocation = Location;

            this.makeTransparent();

            SetCaptureMode(CaptureMode.ReadyToCapture);
        }

        /// <summary>
        /// Disposes the designer container, which also owns the context menu and tray icon. The
        /// tray icon is also disposed here by name so that it leaves the notification area when the
        /// form goes away.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (disposing)
            {
                IconCapture.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Hooks the handlers onto the worker that InitializeComponent created. DoWork runs on a
        /// pool thread, while RunWorkerCompleted and ProgressChanged come back on the thread that
        /// started the worker.
        /// </summary>
        private void InitializeBackgroundWorker() 
        {
			// http://msdn.microsoft.com/en-us/library/waw3xexc.aspx
            bgw.WorkerReportsProgress = true;
            bgw.WorkerSupportsCancellation = true;
            bgw.DoWork += new DoWorkEventHandler(this.bgw_DoWork);
            bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.bgw_RunWorkerCompleted);
            bgw.ProgressChanged += new ProgressChangedEventHandler(this.bgw_ProgressChanged);
        }

        /// <summary>
        /// Builds the tray context menu, the bottom toolbar and the tray icon. The "Show" menu item
        /// starts disabled and is enabled only while the form is minimized (see OnResize).
        /// Double-clicking the tray icon restores the form through doOpen.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.bgw = new System.ComponentModel.BackgroundWorker();
            System.Windows.Forms.ContextMenuStrip MenuCapture = new System.Windows.Forms.ContextMenuStrip(this.components);
            MenuItemOpen = new System.Windows.Forms.ToolStripMenuItem();
            MenuItemCaptureFullScreen = new System.Windows.Forms.ToolStripMenuItem();
            MenuItemCaptureWindow = new System.Windows.Forms.ToolStripMenuItem();
            MenuItemRestart = new System.Windows.Forms.ToolStripMenuItem();
            MenuItemInfo = new System.Windows.Forms.ToolStripMenuItem();
            MenuItemHelp = new System.Windows.Forms.ToolStripMenuItem();
            MenuItemSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            MenuItemQuit = new System.Windows.Forms.ToolStripMenuItem();
            System.Windows.Forms.ToolStripSeparator MenuItemSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            System.Windows.Forms.ToolStripSeparator MenuItemSeparator2 = new System.Windows.Forms.ToolStripSeparator();

            MenuCapture.SuspendLayout();

            // context menu
            MenuCapture.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            MenuItemOpen,
            MenuItemCaptureFullScreen,
            MenuItemCaptureWindow,
            MenuItemRestart,
            MenuItemSeparator1,
            MenuItemInfo,
            MenuItemHelp,
            MenuItemSeparator3,
            MenuItemQuit});
            MenuCapture.Name = "MenuCapture";
            MenuCapture.Size = new System.Drawing.Size(247, 242);
            //
            // MenuItemOpen
            //
            this.MenuItemOpen.Name = "MenuItemOpen";
            this.MenuItemOpen.Size = new System.Drawing.Size(246, 22);
            this.MenuItemOpen.Text = "&Show Screen Capture Form";
            this.MenuItemOpen.Click += new System.EventHandler(this.doOpen);
            SetEnabled(false,this.MenuItemOpen);
            //
            // MenuItemCaptureFullScreen
            //
            this.MenuItemCaptureFullScreen.Name = "MenuItemCaptureFullScreen";
            this.MenuItemCaptureFullScreen.Size = new System.Drawing.Size(246,22);
            this.MenuItemCaptureFullScreen.Text = "Capture &full screen";
            this.MenuItemCaptureFullScreen.Click += new System.EventHandler(this.CaptureActiveWindow);
            //
            // MenuItemCaptureWindow
            //
            this.MenuItemCaptureWindow.Name = "MenuItemCaptureWindow";
            this.MenuItemCaptureWindow.Size = new System.Drawing.Size(246,22);
            this.MenuItemCaptureWindow.Text = "Capture a &window";
            this.MenuItemCaptureWindow.Click += new System.EventHandler(this.CaptureSelectedWindow);
            //
            // MenuItemRestart
            //
            this.MenuItemRestart.Name = "MenuItemRestart";
            this.MenuItemRestart.Size = new System.Drawing.Size(246,22);
            this.MenuItemRestart.Text = "&Restart";
            this.MenuItemRestart.Click += new System.EventHandler(this.doRestart);
            //
            // MenuItemSeparator1
            //
            MenuItemSeparator1.Name = "MenuItemSeparator1";
            MenuItemSeparator1.Size = new System.Drawing.Size(243, 6);
            //
            // MenuItemInfo
            //
            this.MenuItemInfo.Name = "MenuItemInfo";
            this.MenuItemInfo.Size = new System.Drawing.Size(246,22);
            this.MenuItemInfo.Text = "&Info";
            this.MenuItemInfo.Click += new System.EventHandler(this.displayInfo);
            //
            // MenuItemHelp
            //
            this.MenuItemHelp.Name = "MenuItemHelp";
            this.MenuItemHelp.Size = new System.Drawing.Size(246,22);
            this.MenuItemHelp.Text = "&Help";
            this.MenuItemHelp.Click += new System.EventHandler(this.displayHelp);
            //
            // MenuItemSeparator3
            //
            MenuItemSeparator3.Name = "MenuItemSeparator3";
            MenuItemSeparator3.Size = new System.Drawing.Size(243, 6);
            //
            // MenuItemQuit
            //
            MenuItemQuit.Name = "MenuItemQuit";
            MenuItemQuit.Size = new System.Drawing.Size(246,22);
            MenuItemQuit.Text = "&Quit";
            MenuItemQuit.Click += new System.EventHandler(this.doQuit);

            StripBottom = new System.Windows.Forms.ToolStrip();
            ButtonCapture = new System.Windows.Forms.ToolStripButton();
            ButtonCaptureFullScreen = new System.Windows.Forms.ToolStripButton(); 
            ButtonCaptureWindow = new System.Windows.Forms.ToolStripButton();
            ButtonInfo = new System.Windows.Forms.ToolStripButton();
            ButtonHelp = new System.Windows.Forms.ToolStripButton();
            ButtonRestart = new System.Windows.Forms.ToolStripButton();
            Separator3 = new System.Windows.Forms.ToolStripSeparator();
            LabelStatus = new System.Windows.Forms.ToolStripLabel();
            LabelSize = new System.Windows.Forms.ToolStripLabel();
            ToolStripSeparator Separator1 = new System.Windows.Forms.ToolStripSeparator();
            ToolStripSeparator Separator2 = new System.Windows.Forms.ToolStripSeparator();
            IconCapture = new System.Windows.Forms.NotifyIcon(this.components);
            StripBottom.SuspendLayout();
            this.SuspendLayout();
            //
            // Separator1
            //
            Separator1.Name = "Separator1";
            Separator1.Size = new System.Drawing.Size(6, 25);
            //
            // Separator2
            //
            Separator2.Name = "Separator2";
            Separator2.Size = new System.Drawing.Size(6, 25);
            //
            // StripBottom
            //
            StripBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            StripBottom.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            StripBottom.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            ButtonCapture,
            ButtonCaptureFullScreen,
            ButtonCaptureWindow,
            Separator1,
            ButtonRestart,
            Separator2,
            LabelStatus,
            ButtonInfo,
            ButtonHelp,
            Separator3,
            LabelSize});
            StripBottom.Location = new System.Drawing.Point(0, 324);
            StripBottom.Name = "StripBottom";
            StripBottom.Size = new System.Drawing.Size(464, 25);
            StripBottom.TabIndex = 0;
            //
            // ButtonCapture
            //
            ButtonCapture.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            ButtonCapture.Image = getIcon("camera");
            ButtonCapture.Name = "ButtonCaptureSelection";
            ButtonCapture.Size = new System.Drawing.Size(23, 22);
            ButtonCapture.Text = "Capture selection";
            ButtonCapture.Click += new System.EventHandler(CaptureSelection);
            //
            // ButtonCaptureActiveWindow
            //
            ButtonCaptureFullScreen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            ButtonCaptureFullScreen.Image = getIcon("window");
            ButtonCaptureFullScreen.Name = "ButtonCaptureActiveWindow";
            ButtonCaptureFullScreen.Size = new System.Drawing.Size(23, 22);
            ButtonCaptureFullScreen.Text = "Capture screen";
            ButtonCaptureFullScreen.Click += new System.EventHandler(CaptureActiveWindow);

            // ButtonCaptureSelectedWindow
            ButtonCaptureWindow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            ButtonCaptureWindow.Image = getIcon("NewWindow");
            ButtonCaptureWindow.ImageTransparentColor = ((Bitmap)(ButtonCaptureWindow.Image)).GetPixel(1,1);
            ButtonCaptureWindow.Name = "ButtonCaptureSelectedWindow";
            ButtonCaptureWindow.Size = new System.Drawing.Size(23, 22);
            ButtonCaptureWindow.Text = "Capture window";
            ButtonCaptureWindow.Click += new System.EventHandler(CaptureSelectedWindow);
            //
            // ButtonRestart
            //
            ButtonRestart.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            ButtonRestart.Image = getIcon("restart");
            ButtonRestart.Name = "ButtonRestart";
            ButtonRestart.Size = new System.Drawing.Size(23, 22);
            ButtonRestart.Text = "Restart";
            ButtonRestart.Click += new System.EventHandler(doRestart);

            // Status label
            LabelStatus.Name = "LabelStatus";
            LabelStatus.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            LabelStatus.Size = new System.Drawing.Size(0, 22);

            // ButtonInfo
            ButtonInfo.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            ButtonInfo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            ButtonInfo.Image = getIcon("info");
            ButtonInfo.Name = "ButtonInfo";
            ButtonInfo.Size = new System.Drawing.Size(23, 22);
            ButtonInfo.Text = "Info";
            ButtonInfo.Click += new System.EventHandler(this.displayInfo);
            //
            // ButtonHelp
            //
            this.ButtonHelp.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.ButtonHelp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ButtonHelp.Image = getIcon("help");
            this.ButtonHelp.Name = "ButtonHelp";
            this.ButtonHelp.Size = new System.Drawing.Size(23, 22);
            this.ButtonHelp.Text = "Help";
            this.ButtonHelp.Click += new System.EventHandler(this.displayHelp);
            //
            // Separator3
            //
            Separator3.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            Separator3.Name = "Separator3";
            Separator3.Size = new System.Drawing.Size(6, 25);
            //
            // LabelSize
            //
            LabelSize.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            LabelSize.Name = "LabelSize";
            LabelSize.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            LabelSize.Size = new System.Drawing.Size(0, 22);
            //
            // IconCapture
            //
            IconCapture.ContextMenuStrip = MenuCapture;
            IconCapture.Text = "Screen Capture";
            IconCapture.Visible = true;
            IconCapture.DoubleClick += new System.EventHandler(this.doOpen);
            //
            // FormCapture
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(464, 349);
            this.Controls.Add(StripBottom);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.MinimumSize = new System.Drawing.Size(190, 150);
            this.Name = "FormCapture";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Screen Capture";
            this.TopMost = true;
            MenuCapture.ResumeLayout(false);
            StripBottom.ResumeLayout(false);
            StripBottom.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Sets the maximum size to the static limits and the start size to SCALE of that, then
        /// puts the form at the top-left corner. For example, with a 1920x1040 working area the
        /// form becomes 1440x780 at (0,0). fDefaultMaximumSize is saved here so that later mode
        /// changes restore it.
        /// </summary>
        public void setSizes() {
            this.MaximumSize = new System.Drawing.Size(getWidth(maxwidth), getHeight(maxheight));
            fDefaultMaximumSize = MaximumSize;

            fCurrentSize = Size;
            Size = new Size(Convert.ToInt32(MaximumSize.Width * SCALE), Convert.ToInt32(MaximumSize.Height * SCALE));
            fCurrentSize = Size;

            this.StartPosition = FormStartPosition.Manual;
            Location = new Point(0,0);
            fCurrentLocation = Location;
        }
        /// <summary>
        /// Loads a bitmap from the "screenShot" resource set in this assembly.
        /// ResourceManager.GetObject returns null for an unknown name, and the cast then yields a
        /// null image.
        /// </summary>
        protected Bitmap getIcon(string iconNm) {
            Console.WriteLine("iconNm is ***" + iconNm + "***");
            Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
            ResourceManager rm = new ResourceManager("screenShot",thisExe);
            return (Bitmap)rm.GetObject(iconNm);
        }
        /// <summary>
        /// Sets the tray icon from the resource set and builds its tooltip by putting a space
        /// before each capital that follows a lowercase letter. For example, "SendingScreenImages"
        /// becomes "Sending Screen Images". A failed icon load is only logged, and the tooltip is
        /// still updated.
        /// </summary>
        protected void setIcon(string iconNm) {
            Regex r =  new Regex("(?<l>[a-z])(?<caps>[A-Z])");
            string s = "${l} ${caps}" ;

            try {
                Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
                ResourceManager rm = new ResourceManager("screenShot",thisExe);
                IconCapture.Icon = (Icon)rm.GetObject(iconNm);
            }
            catch (Exception e) {
                Console.WriteLine("failed to get the icon:" + e.ToString());
            }
            IconCapture.Visible = true;
            IconCapture.Text = r.Replace(iconNm, s);
        }

        /// <summary>
        /// While minimized, the form is left out of the taskbar and the tray menu's "Show" item is
        /// enabled so it can be restored from there. Any size change moves the hole, so the region
        /// is rebuilt and the form repainted.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (WindowState == FormWindowState.Minimized) {
                SetEnabled(true, MenuItemOpen);
                ShowInTaskbar = false;
            } else {
                SetEnabled(false, MenuItemOpen);
                ShowInTaskbar = true;
            }
            makeTransparent();
            Invalidate();				// fix up
        }

        /// <summary>
        /// CancelAsync only sets CancellationPending. The capture loop sees it after the current
        /// capture returns.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (fCaptureMode == CaptureMode.Capturing) {
                bgw.CancelAsync();
            }
            base.OnClosing(e);
        }

        /// <summary>
        /// Switches the enabled buttons, size limits, border color, status text and tray icon for
        /// each state, then rebuilds the region. In the Capturing state, setting MinimumSize and
        /// MaximumSize both to the current Size locks the frame, so the hole keeps matching
        /// captureBounds. The capture buttons stay disabled until the ready state returns, so no
        /// second RunWorkerAsync can be started while the worker is busy.
        /// </summary>
        private void SetCaptureMode(CaptureMode captureMode)
        {
            fCaptureMode = captureMode;
            switch (fCaptureMode)
            {
                case CaptureMode.ReadyToCapture:
                    SetEnabled(true,
                        ButtonCapture, ButtonCaptureFullScreen,
                        ButtonCaptureWindow, MenuItemCaptureFullScreen, MenuItemCaptureWindow);
                    SetEnabled(false,
                        MenuItemRestart, ButtonRestart);
                    MinimumSize = fDefaultMinimumSize;
                    MaximumSize = fDefaultMaximumSize;
                    MinimizeBox = true;
                    MaximizeBox = true;
                    this.TopMost = true;
                    // The border color is the only part of the form outside the hole besides the
                    // toolbar, so it is what shows the state: red for ready, yellow for capturing,
                    // green for captured.
                    BackColor = Color.Red;
                    LabelStatus.Text = "Ready to capture.";
                    setIcon("ReadyToCapture");
                    break;
                case CaptureMode.Capturing:
                    SetEnabled(false,
                        ButtonCapture, ButtonCaptureFullScreen,
                        ButtonCaptureWindow, MenuItemCaptureFullScreen, MenuItemCaptureWindow);
                    SetEnabled(true,
                        MenuItemRestart, ButtonRestart);
                    MinimumSize = Size;
                    MaximumSize = Size;
                    MinimizeBox = false;
                    MaximizeBox = false;
                    this.TopMost = true;
                    BackColor = Color.Yellow;
                    LabelStatus.Text = "Image capturing.";
                    setIcon("SendingScreenImages");
                    break;
                case CaptureMode.Captured:
                    SetEnabled(false,
                        ButtonCapture, ButtonCaptureFullScreen,
                        ButtonCaptureWindow, MenuItemCaptureFullScreen, MenuItemCaptureWindow);
                    SetEnabled(true,
                        MenuItemRestart, ButtonRestart);
                    MinimumSize = fDefaultMinimumSize;
                    MaximumSize = fDefaultMaximumSize;
                    MinimizeBox = true;
                    MaximizeBox = true;
                    this.TopMost = false;
                    BackColor = Color.Green;
                    LabelStatus.Text = "Image captured.";
                    break;
            }
            makeTransparent();
        }

	    /// <summary>
	    /// Controls and ToolStripItems have separate Enabled properties, so each component is tried
	    /// as both. Any other component type throws an ArgumentException, and the items before it
	    /// in the list have already been changed by then.
	    /// </summary>
	    private static void SetEnabled(bool enabled, params Component[] components)
	    {
            foreach (Component c in components) {
                Control control = c as Control;
                if (control != null) {
                    control.Enabled = enabled;
                } else {
                    ToolStripItem toolStripItem = c as ToolStripItem;
                    if (toolStripItem == null)
                        throw new ArgumentException("One of the components is not a Control or a ToolStripItem.");
                    toolStripItem.Enabled = enabled;
                }
            }
        }

        // set the form into capture mode -- around the boundary only
        private void makeTransparent()
        {
            // The old region is kept so it can be disposed after the new one is assigned, not
            // while the form still uses it.
            Region lastRegion = Region;
            Rectangle inner;
            // Region coordinates are relative to the window, so the outer rectangle starts at
            // (0,0) and uses the full window Size, borders included.
            Rectangle outer = new Rectangle(Point.Empty, Size);
            Region region = new Region(outer);
            inner = RectangleToScreen(ClientRectangle);
            const int padding = 10;

            // RectangleToScreen(ClientRectangle) minus the window's Left/Top gives the client
            // area's offset inside the window, past the title bar and border, because a Region is
            // in window coordinates. The bottom loses the toolbar height plus 2 * padding.
            // For example, a 464x349 client area with a 25-pixel strip leaves a 444x304 hole.
            inner = new Rectangle(inner.Left - Left + padding, inner.Top - Top + padding, inner.Width - (2 * padding), inner.Height - StripBottom.Height - (2 * padding));

            // Cutting the inner rectangle out removes it from the window, so the pixels behind it
            // show through and mouse input there goes to the windows beneath.
            region.Exclude(inner);
            Region = region;

            // The label shows the size of the hole, which is the same rectangle that
            // CaptureSelection computes.
            LabelSize.Text = string.Format("{0}x{1}", inner.Width, inner.Height);
            if (lastRegion != null) {
                lastRegion.Dispose();
            }
        }

        /// <summary>
        /// Reads options from the end of the argument list: first a trailing -s, then -t, so when
        /// both are given -t must come before -s. What remains is file [fmt] [width height [x y]],
        /// one to six values. Width and height are clamped to the working area and fall back to it
        /// on parse errors. For example, "shot png 800 600 -t500" gives png, an 800x600 limit (or
        /// smaller), a 500 delay and the path "shot.png". The method returns false after printing a
        /// usage line.
        /// </summary>
        public bool parseArgs(string[] args) {
            int width = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width;
            int height = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height;
            int argslength = args.Length;

            if (argslength > 0 && args[argslength-1].Length > 1 && (args[argslength-1].Substring(0,2).ToLower() == "-s")) {
                saveFlag = true;
                argslength--;
            }
            // if the last arg begins with -t then the remainder is interpreted as the delay in msec
            if (argslength > 0 && args[argslength-1].Length > 1 && (args[argslength-1].Substring(0,2).ToLower() == "-t")) {
                try {
                    timerDelay = Int32.Parse(args[argslength-1].Substring(2));
                } catch {
                    // A -t value that doesn't parse as an integer becomes a delay of 1.
                    timerDelay = 1;
                }
                argslength--;
            }
            if (argslength > 6 || argslength == 0) {
                Console.WriteLine("usage: screenShot file [fmt] [width height [x y]] [-tFFF] [-s]");
                return false;
            }
            if (argslength > 4) { 
                // x and y ignored for now
                int x = 0, y = 0;
                try {
                    x = Int32.Parse(args[argslength-2]);
                } catch {}
                try {
                    y = Int32.Parse(args[argslength-1]);
                } catch {}
                argslength -= 2;
            }
            if (argslength > 2) {
                try {
                    maxwidth = Int32.Parse(args[argslength-2]);
                    maxwidth = Math.Min(maxwidth, width);
                } catch {
                    maxwidth = width;
                }
                try {
                    maxheight = Int32.Parse(args[argslength-1]);
                    maxheight = Math.Min(maxheight, height);
                } catch {
                    maxheight = height;
                }
                argslength -= 2;
            }
            else {
                // With no width and height given, the limits reset to the full working area.
                maxwidth = width;
                maxheight = height;
            }
            if (argslength > 1) {
                // Format names are matched case-sensitively against args[1]. That argument is only
                // a format when more than one argument is left after the size values have been
                // removed.
                switch(args[1]) {
                    case "jpg":
                        fmt = ImageFormat.Jpeg;
                        break;
                    case "png":
                        fmt = ImageFormat.Png;
                        break;
                    case "bmp":
                        fmt = ImageFormat.Bmp;
                        break;
                    case "emf":
                        fmt = ImageFormat.Emf;
                        break;
                    case "exif":
                        fmt = ImageFormat.Exif;
                        break;
                    case "gif":
                        fmt = ImageFormat.Gif;
                        break;
                    case "tiff":
                        fmt = ImageFormat.Tiff;
                        break;
                    case "wmf":
                        fmt = ImageFormat.Wmf;
                        break;
                    default:
                        // A name such as "jpg75" selects JPEG with quality 75. A non-numeric or
                        // missing suffix, as in "jpgx", gives quality 80. Any other unknown name
                        // fails.
                        string extension = args[1].Length >= 3 ? args[1].Substring(0,3) : args[1];
                        if (extension == "jpg") {
                            fmt = ImageFormat.Jpeg;
                            try {
                                jpgQuality = Int32.Parse(args[1].Substring(3));
                            } catch {
                                jpgQuality = 80;
                            }
                        }
                        else {
                            Console.WriteLine("usage: screenShot file [fmt] [width height] [-tFFF] [-s] where fmt is jpg, png, bmp, emf, exif, gif, tiff, wmf or jpgXX and XX = 0 to 100 and FFF is in msec");
                            return false;
                        }
                        // use the jpg exception as the extension
                        args[1] = extension;
                        break;
                }
                path = args[0] + "." + args[1];
            }
            else {
                fmt = ImageFormat.Jpeg;
                path = args[0] + ".jpg";
            }
              
            return true;
        }

        private void debugPrintBounds(string fun)
        {
            Console.WriteLine("debugPrintBounds **********");
            Console.WriteLine("{0} thread: {1} ",fun,Thread.CurrentThread.ManagedThreadId);
            Console.WriteLine("Bounds: Left -- {0}, top -- {1}", captureBounds.Left, captureBounds.Top );
            Console.WriteLine("Bounds: Width -- {0}, Height -- {1}", captureBounds.Width, captureBounds.Height );
            Console.WriteLine("**********");
        }

        /// <summary>
        /// Captures repeatedly until cancellation is requested. Any exception from a capture stops
        /// the loop and is passed on to bgw_RunWorkerCompleted as its error. Otherwise the result
        /// is true only when the loop ended through cancellation.
        /// </summary>
        private bool doCapture(bool isActWnd, BackgroundWorker mybgw, DoWorkEventArgs e) {
            while (!mybgw.CancellationPending) {
                try {
                    ScreenCapture.capture(captureBounds.Width, captureBounds.Height, capturedWnd, captureBounds.Left, captureBounds.Top, path, fmt, timerDelay, saveFlag, jpgQuality, isActWnd);
                }
                catch(System.Security.SecurityException exp) {
                    Console.WriteLine("screenShot Security Exception: " + exp.ToString());
                    throw;
                }
                catch(Exception exp) {
                    Console.WriteLine("screenShot capture Exception: " + exp.ToString());
                    throw;
                }
            }
            if (mybgw.CancellationPending) {
                // Setting e.Cancel makes RunWorkerCompleted report Cancelled instead of a normal
                // completion.
                e.Cancel = true;
            }
            return e.Cancel;
        }

       /// <summary>
       /// e.Argument is the bool given to RunWorkerAsync by the capture handlers. It tells
       /// ScreenCapture.capture whether to capture by bounds (true) or by the selected window
       /// (false).
       /// </summary>
       private void bgw_DoWork(object sender, DoWorkEventArgs e){
            BackgroundWorker mybgw = sender as BackgroundWorker;
            e.Result = doCapture((bool)e.Argument, mybgw, e);
        }

        /// <summary>
        /// Runs after the worker ends for any reason. Errors are shown in a message box, and the
        /// other outcomes are only logged. The IsDisposed check skips restoring the form when it
        /// was closed while the worker was still running.
        /// </summary>
        private void bgw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null) {
                MessageBox.Show(e.Error.Message);
            }
            else if (e.Cancelled) {
                Console.WriteLine("cancelled");
            }
            else {
                Console.WriteLine("completed");
            }
            // Restart and a failed capture come back to the ready state once the worker has ended.
            if (!IsDisposed) {
                WindowState = FormWindowState.Normal;
                SetCaptureMode(CaptureMode.ReadyToCapture);
            }
        }


        private void bgw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            Console.WriteLine("progress report: {0}", e.ProgressPercentage);
        }

        /// <summary>
        /// The buffer is sized to the text length, and len + 1 is passed as the limit so the
        /// terminating null fits.
        /// </summary>
        private void debugWnd(IntPtr hWnd) {
            int len = _GetWindowTextLength(hWnd);
            System.Text.StringBuilder sb = new System.Text.StringBuilder(len);

            _GetWindowText(hWnd, sb, len + 1);
        }

        /// <summary>
        /// Returns the window under the rectangle's center point, using integer division. For
        /// example, (100,50,400,300) probes (300,200).
        /// </summary>
        private IntPtr getWindowFromRect(Rectangle r) {
            int cx = (r.Width)/2 + r.Left;
            int cy = (r.Height)/2 + r.Top;

            return _WindowFromPoint(new POINT { X = cx, Y = cy});
        }

#endregion

#region Event Handlers

        /// <summary>
        /// The inset of 10 pixels on each side, with the toolbar height removed, matches the hole
        /// made by makeTransparent. With a 464x349 client area and a 25-pixel toolbar this gives
        /// (10,10,444,304) before conversion to screen coordinates. The form stays visible because
        /// the capture is taken through the hole.
        /// </summary>
        private void CaptureSelection(object sender, EventArgs e) {
            SetCaptureMode(CaptureMode.Capturing);
            Rectangle bounds = this.ClientRectangle;
            const int adjust = 10;

            bounds = new Rectangle(adjust, adjust, bounds.Width - (2 * adjust), bounds.Height - StripBottom.Height - (2 * adjust));
            capturedWnd = IntPtr.Zero;
            System.Console.WriteLine("selection's handle is ***" + capturedWnd.ToString() + "***");
            bounds = RectangleToScreen(bounds);
            captureBounds = bounds;
            LabelSize.Text = string.Format("{0}x{1}", bounds.Width, bounds.Height);
            bgw.RunWorkerAsync(true);                                   // true indicates that we have an active window
        }

        /// <summary>
        /// Captures the whole screen that contains the form, clamped to the static limits, and
        /// minimizes the form so that it isn't part of the image.
        /// </summary>
        private void CaptureActiveWindow(object sender, EventArgs e) {
            SetCaptureMode(CaptureMode.Capturing);
            Rectangle bounds = Screen.FromControl(this).Bounds;
            capturedWnd = IntPtr.Zero;
            bounds = new Rectangle(bounds.Left, bounds.Top, getWidth(bounds.Width), getHeight(bounds.Height));
            captureBounds = bounds;
            WindowState = FormWindowState.Minimized;
            bgw.RunWorkerAsync(true);                                   // true indicates that we have an active window
        }

        /// <summary>
        /// The dialog gets this form's handle. Only an OK result copies its image, bounds and
        /// window handle and starts capturing with the argument false, and the form is minimized
        /// first so it stays out of the capture.
        /// </summary>
        private void CaptureSelectedWindow(object sender, EventArgs e) {
            using (FormSelectWindow frm = new FormSelectWindow(this.Handle))
            if (frm.ShowDialog(this) == System.Windows.Forms.DialogResult.OK) {
                fCapturedImage = frm.fCapturedImage;
                captureBounds = frm.captureBounds;
                capturedWnd = frm.capturedWnd;
                SetCaptureMode(CaptureMode.Capturing);
                LabelSize.Text = string.Format("{0}x{1}", captureBounds.Width, captureBounds.Height);
                WindowState = FormWindowState.Minimized; 
                debugPrintBounds("CaptureSelectedWindow");
                bgw.RunWorkerAsync(false);                      // false indicates that we don't have an active window
            }
        }

        private void displayInfo(object sender, EventArgs e) {
            using (FormInfo frm = new FormInfo())
            frm.ShowDialog(this);
        }

        private void displayHelp(object sender, EventArgs e) {
            using (FormHelp frm = new FormHelp())
            frm.ShowDialog(this);
        }

        /// <summary>
        /// Restores the form from the tray icon or menu. OnResize then puts it back in the taskbar
        /// and disables this menu item again.
        /// </summary>
        private void doOpen(object sender, EventArgs e) {
            Console.WriteLine("doopen thread: {0}",Thread.CurrentThread.ManagedThreadId);
            try {
                WindowState = FormWindowState.Normal;
            }
            catch(System.StackOverflowException exp) {
                Console.WriteLine("Stack overflow {0}",exp.Message);
            }
            catch(Exception exp) {
                Console.WriteLine("Not Stack overflow {0}",exp.Message);
            }
        }

        /// <summary>
        /// Requests cancellation. The ready state returns at once when no capture runs, otherwise
        /// when the worker has finished, so a capture cannot start while one still runs.
        /// </summary>
        private void doRestart(object sender, EventArgs e) {
            try {
                bgw.CancelAsync();
                WindowState = FormWindowState.Normal;
                if (!bgw.IsBusy)
                    SetCaptureMode(CaptureMode.ReadyToCapture);
            }
            catch(System.StackOverflowException exp) {
                Console.WriteLine("Stack overflow {0}",exp.Message);
            }
            catch(Exception exp) {
                Console.WriteLine("Not Stack overflow {0}",exp.Message);
            }
        }

        /// <summary>
        /// Requests cancellation before closing. OnClosing requests it again, and CancelAsync has
        /// no further effect on a second call.
        /// </summary>
        private void doQuit(object sender, EventArgs e) {
            if (fCaptureMode == CaptureMode.Capturing) {
                bgw.CancelAsync();
            }
            base.Close();
        }


        /// <summary>
        /// Clamps a width to the static limit. For example, with maxwidth 800 a 1920 screen width
        /// becomes 800.
        /// </summary>
        public static int getWidth(int width) {
            return Math.Min(width,maxwidth);
        }
        public static int getHeight(int height) {
            return Math.Min(height,maxheight);
        }

        /// <summary>
        /// This method hides Form.Close, so it runs only when called through a FormTest reference.
        /// A call through a Form reference still reaches OnClosing, which also requests
        /// cancellation.
        /// </summary>
        public void Close() {
            if (fCaptureMode == CaptureMode.Capturing) {
                bgw.CancelAsync();
            }
            base.Close();
        }

#endregion

    }
}
