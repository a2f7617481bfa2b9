/*
 * Shows a borderless, topmost popup that slides up into the bottom-right corner of the primary
 * screen, waits, then slides back down and closes. ShowMessage fills the two labels, works out the
 * start and target positions and starts the timer. From then on timerSlide_Tick runs a three-step
 * state machine over the fields state, waitTicks, startTop and targetTop. A left mouse press on
 * the form or either label stops the timer, so the popup then stays until its close picture is
 * clicked. Most of the static methods at the end are one-line wrappers that cast an object
 * argument and set or read a single WinForms property.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace MessagePopup
{
    partial class MessageForm : Form
    {
        /// <summary>
        /// Step of the slide: 0 rises, 1 waits, 2 falls and closes; the value only moves forward
        /// within timerSlide_Tick.
        /// </summary>
        int state;
        /// <summary>
        /// Counts ticks spent in state 1; it is never reset, so each form instance runs its cycle
        /// once.
        /// </summary>
        int waitTicks;
        /// <summary>
        /// Top edge where the rise stops, set by ShowMessage.
        /// </summary>
        int targetTop;
        /// <summary>
        /// Top edge the popup starts from and must reach again before it closes, which is the
        /// primary screen's full height.
        /// </summary>
        int startTop;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal MessageForm()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Sets the text, then places the form and starts the animation. For example, a screen
        /// height of 1080 and a form height of 170 give startTop 1080 and targetTop 1080 - 170 - 20
        /// = 890. The position is set after base.Show(), so the form appears with its top at the
        /// screen's bottom edge and its right edge flush with the screen's right edge. The bounds
        /// include any taskbar area.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ShowMessage(String title, String content)
        {
            SetText(lTitle, title);
            SetText(lContent, content);
            startTop = GetScreenBounds(GetPrimaryScreen()).Height;
            targetTop = GetScreenBounds(GetPrimaryScreen()).Height - GetHeight(this) - 20;
            base.Show();
            SetTop(this, startTop);
            SetLeft(this, GetScreenBounds(GetPrimaryScreen()).Width - GetWidth(this));
            SetTimerEnabled(timerSlide, true);
        }
        /// <summary>
        /// The form's own MouseDown handler is attached in InitializeComponent. This adds the same
        /// handler to both labels, so a press on the text behaves like a press on the form.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void frmMsg_Load(Object sender, EventArgs e)
        {
            AddMouseDown(lTitle, new MouseEventHandler(Form_MouseDown));
            AddMouseDown(lContent, new MouseEventHandler(Form_MouseDown));
        }
        /// <summary>
        /// Only the left button acts. It releases mouse capture and sends message 161 with wParam 2
        /// to the form's window handle. It then disables timerSlide, which halts the slide and the
        /// automatic close, and nothing shown here enables it again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Form_MouseDown(Object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            ReleaseCapture();
            SendMessage(GetHandle(this), 161, 2, 0);
            SetTimerEnabled(timerSlide, false);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void picClose_MouseEnter(Object sender, EventArgs e) => SetBorderStyle(picClose, BorderStyle.FixedSingle);
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void picClose_MouseLeave(Object sender, EventArgs e) => SetBorderStyle(picClose, BorderStyle.None);
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void picClose_Click(Object sender, EventArgs e) => CloseForm(this);
        /// <summary>
        /// Runs every 50 ms. The steps are plain ifs, not else-ifs, so a tick that finishes one
        /// state also runs the next. In the example, the rise moves the form 10 px per tick from
        /// 1080 to 890 in 19 ticks. The tick that finds Top no longer above 890 sets state 1 and
        /// counts the first wait tick. State 2 starts on the tick where waitTicks reaches 61, about
        /// three seconds later, and that same tick already moves the form down. If the distance is
        /// not a multiple of 10, the rise stops up to 9 px above targetTop. Close runs once Top is
        /// at or below startTop.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void timerSlide_Tick(Object sender, EventArgs e)
        {
            if (state == 0)
            {
                if (GetTop(this) > targetTop)
                {
                    SetTop(this, GetTop(this) - 10);
                    return;
                }
                state = 1;
            }
            if (state == 1)
            {
                waitTicks++;
                if (waitTicks > 60)
                {
                    state = 2;
                }
            }
            if (state == 2)
            {
                if (GetTop(this) >= startTop)
                {
                    Close();
                }
                else
                {
                    SetTop(this, GetTop(this) + 10);
                }
            }
        }
        /// <summary>
        /// Disposing components also disposes timerSlide, because the timer was created with that
        /// container.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(Boolean disposing)
        {
            if (disposing && components != null)
            {
                DisposeObject(components);
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Container that owns timerSlide, so the timer is freed together with the form.
        /// </summary>
        IContainer components;
        Timer timerSlide;
        Label lTitle;
        Label lContent;
        PictureBox picClose;
        /// <summary>
        /// Builds the controls: a 50 ms timer with its Tick handler, the title and content labels,
        /// and a close picture box whose image, like the form's background, comes from the form's
        /// resources. The form has a 317x170 client area, no border, stays topmost, and treats
        /// Fuchsia as its transparency key. The BeginInit on picClose is paired with the EndInit
        /// near the end, and the SuspendLayout with the ResumeLayout/PerformLayout pair.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(GetTypeFromHandle(typeof(MessageForm).TypeHandle));
            timerSlide = new Timer(components);
            lTitle = new Label();
            lContent = new Label();
            picClose = new PictureBox();
            BeginComponentInit(picClose);
            SuspendControlLayout(this);
            SetTimerInterval(timerSlide, 50);
            SetTimerTag(timerSlide, "0");
            timerSlide.Tick += new EventHandler(timerSlide_Tick);
            SetBackColor(lTitle, Color.Transparent);
            SetForeColor(lTitle, GetBlackColor());
            SetLocation(lTitle, new Point(43, 8));
            lTitle.Name = "lTitle";
            SetSize(lTitle, new Size(209, 23));
            SetTabIndex(lTitle, 0);
            lTitle.Text = "......";
            SetTextAlign(lTitle, ContentAlignment.MiddleLeft);
            SetBackColor(lContent, GetTransparentColor());
            SetForeColor(lContent, Color.FromArgb(64, 64, 64));
            SetLocation(lContent, new Point(19, 48));
            SetControlName(lContent, "lContent");
            SetSize(lContent, new Size(200, 86));
            SetTabIndex(lContent, 1);
            SetText(lContent, "......");
            SetTextAlign(lContent, ContentAlignment.MiddleCenter);
            SetImage(picClose, (Image)GetResourceObject(resources, "picClose.Image"));
            picClose.Location = new Point(258, 12);
            SetControlName(picClose, "picClose");
            picClose.Size = new Size(13, 13);
            picClose.SizeMode = PictureBoxSizeMode.AutoSize;
            SetPictureTabIndex(picClose, 2);
            SetTabStop(picClose, false);
            AddMouseLeave(picClose, new EventHandler(picClose_MouseLeave));
            AddClick(picClose, new EventHandler(picClose_Click));
            AddMouseEnter(picClose, new EventHandler(picClose_MouseEnter));
            SetBackgroundImage(this, (Image)GetResourceObject(resources, "$this.BackgroundImage"));
            SetClientSize(this, new Size(317, 170));
            AddControl(GetControls(this), picClose);
            AddControl(GetControls(this), lContent);
            AddControl(GetControls(this), lTitle);
            SetFormBorderStyle(this, FormBorderStyle.None);
            SetFormName(this, "frmMsg");
            Tag = "777777";
            TopMost = true;
            SetTransparencyKey(this, GetFuchsiaColor());
            Load += new EventHandler(frmMsg_Load);
            AddMouseDownHandler(this, new MouseEventHandler(Form_MouseDown));
            EndComponentInit(picClose);
            ResumeLayout(false);
            PerformControlLayout(this);
        }
        /// <summary>
        /// Native call used by Form_MouseDown before it sends the window message.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "ReleaseCapture")]
        internal extern static int ReleaseCapture();
        /// <summary>
        /// The int parameters are passed straight through as wParam and lParam; the return value is
        /// ignored by its caller.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        internal extern static IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);
        /// <summary>
        /// Each wrapper casts its object argument to the expected type, so passing the wrong kind
        /// of object throws InvalidCastException here instead of at the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetText(object control, object value) => ((Control)control).Text = (string)value;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetPrimaryScreen()
        {
            return Screen.PrimaryScreen;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Rectangle GetScreenBounds(Object screen) => ((Screen)screen).Bounds;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetHeight(Object control) => ((Control)control).Height;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTop(object control, int value) => ((Control)control).Top = value;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetWidth(Object control) => ((Control)control).Width;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLeft(object control, int value) => ((Control)control).Left = value;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTimerEnabled(object timer, Boolean value) => ((Timer)timer).Enabled = value;
        /// <summary>
        /// Same as AddMouseDownHandler below; one is used for the labels at load, the other for the
        /// form in InitializeComponent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddMouseDown(object control, object handler) => ((Control)control).MouseDown += (MouseEventHandler)handler;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static IntPtr GetHandle(Object control) => ((Control)control).Handle;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetBorderStyle(object picture, BorderStyle value) => ((PictureBox)picture).BorderStyle = value;
        /// <summary>
        /// Closes the given form; for this form, the timer's Dispose comes later through
        /// Dispose(bool).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseForm(Object form) => ((Form)form).Close();
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetTop(Object control) => ((Control)control).Top;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DisposeObject(Object target) => ((IDisposable)target).Dispose();
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Type GetTypeFromHandle(RuntimeTypeHandle handle)
        {
            return Type.GetTypeFromHandle(handle);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void BeginComponentInit(Object target) => ((ISupportInitialize)target).BeginInit();
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SuspendControlLayout(Object control) => ((Control)control).SuspendLayout();
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTimerInterval(object timer, int value) => ((Timer)timer).Interval = value;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTimerTag(object timer, object value) => ((Timer)timer).Tag = value;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetBackColor(object control, Color value) => ((Control)control).BackColor = value;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Color GetBlackColor()
        {
            return Color.Black;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetForeColor(object control, Color value) => ((Control)control).ForeColor = value;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLocation(object control, Point value) => ((Control)control).Location = value;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSize(object control, Size value) => ((Control)control).Size = value;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTabIndex(object control, int value) => ((Control)control).TabIndex = value;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTextAlign(object label, ContentAlignment value) => ((Label)label).TextAlign = value;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Color GetTransparentColor()
        {
            return Color.Transparent;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlName(object control, object value) => ((Control)control).Name = (string)value;
        /// <summary>
        /// Loads a named resource from the form's resource set; the callers cast the result to
        /// Image.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetResourceObject(object resources, object name) => ((System.Resources.ResourceManager)resources).GetObject((string)name);
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetImage(object picture, object value) => ((PictureBox)picture).Image = (Image)value;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPictureTabIndex(object picture, int value) => ((PictureBox)picture).TabIndex = value;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTabStop(object picture, Boolean value) => ((PictureBox)picture).TabStop = value;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddMouseLeave(object control, object handler) => ((Control)control).MouseLeave += (EventHandler)handler;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddClick(object control, object handler) => ((Control)control).Click += (EventHandler)handler;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddMouseEnter(object control, object handler) => ((Control)control).MouseEnter += (EventHandler)handler;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetBackgroundImage(object control, object value) => ((Control)control).BackgroundImage = (Image)value;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetClientSize(object form, Size value) => ((Form)form).ClientSize = value;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetControls(Object control) => ((Control)control).Controls;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddControl(object controls, object control) => ((Control.ControlCollection)controls).Add((Control)control);
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormBorderStyle(object form, FormBorderStyle value) => ((Form)form).FormBorderStyle = value;
        /// <summary>
        /// Does the same as SetControlName; it is used only for the form's own name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormName(object control, object value) => ((Control)control).Name = (string)value;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Color GetFuchsiaColor()
        {
            return Color.Fuchsia;
        }
        /// <summary>
        /// Pixels matching this color are drawn as transparent on the form.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTransparencyKey(object form, Color value) => ((Form)form).TransparencyKey = value;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddMouseDownHandler(object control, object handler) => ((Control)control).MouseDown += (MouseEventHandler)handler;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void EndComponentInit(Object target) => ((ISupportInitialize)target).EndInit();
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void PerformControlLayout(Object control) => ((Control)control).PerformLayout();
    }
}
