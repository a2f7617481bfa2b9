/*
 * Shows a dialog with this computer's machine code and its activation state, and lets the user
 * activate by entering a serial number. On load it reads the license record from
 * MainProgram.UpdateService, picks a status image and message, and fills the read-only
 * machine-code box. Clicking the activate button trims the serial, rejects empty or masked input,
 * and checks locally with LicenseValidator that the serial matches this machine. Only then does it
 * send the serial through LicenseActivator and pass the returned TitledModel to
 * HandleActivationResult. On success that method saves the key and starts closeTimer, whose tick
 * exits the application. Much of the member access goes through static helpers that cast object
 * arguments to the concrete type.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using telraRen.Cow.Properties;
using ActivationOutcomes;
using App.Data;
using App.Interop;
using App.Models;
using AppInfo;
using HelpViewer;
using LicenseCore;
using ProductKeys;
using SoftwareActivation;

namespace App.Dialogs
{
    internal partial class ActivationForm : Form
    {
		/// <summary>
		/// Owns closeTimer and toolTip, which are created with it as their container, so Dispose
		/// releases them.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Started only after a successful activation; its Interval is left at the default, so the
		/// application exits shortly after the success message is dismissed.
		/// </summary>
		private System.Windows.Forms.Timer closeTimer;
		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.PictureBox pbIcon;
		private System.Windows.Forms.ToolTip toolTip;
		/// <summary>
		/// Serial entry box; it is also filled from the clipboard on mouse down and shows the
		/// masked saved key when the program is already activated by serial.
		/// </summary>
		private System.Windows.Forms.TextBox txtSn;
		private System.Windows.Forms.Button btnActSn;
		private System.Windows.Forms.Button btnHelp;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// Read-only box that OnFormLoad fills with the code built from this machine's code.
		/// </summary>
		private System.Windows.Forms.TextBox txtUss;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool AlwaysTrue() => true;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool AlwaysFalse() => false;

		/// <summary>
		/// Each helper casts its object arguments to the expected type, so passing the wrong type
		/// throws InvalidCastException, and a null target throws NullReferenceException when its
		/// member is used.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetStringLength(object s) => ((string)s).Length;

		/// <summary>
		/// Throws ArgumentOutOfRangeException when start or length falls outside the string;
		/// MaskSerial and IsMaskedSerial check the length before calling it.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object SubstringOf(object s, int start, int length) => ((string)s).Substring(start, length);

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetControlText(object s) => ((Control)s).Text;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetControlText(object s, object text) => ((Control)s).Text = (string)text;

		/// <summary>
		/// OnFormLoad casts the returned record to ModelBase and reads Position and Label from it.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadActivationRecord(object s) => ((LicenseManager)s).GetLicenseInfo();

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetActiveStatusImage()
		{
			return Resources.ActionYesBitmap();
		}

		/// <summary>
		/// Calls ReadKeySegment; OnFormLoad compares the upper-cased result with "KEY" to decide
		/// whether the activation came from a typed serial.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetSerialNumber(object s) => ((LicenseManager)s).ReadKeySegment();

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool StringEquals(object s, object other)
		{
			// Uses string equality, which compares ordinally and treats two nulls as equal and
			// null as unequal to "".
			return (string)s == (string)other;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ConcatTwoStrings(object s, object second)
		{
			return (string)s + (string)second;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ConcatFourStrings(object s, object second, object third, object fourth)
		{
			return (string)s + (string)second + (string)third + (string)fourth;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetInactiveStatusImage()
		{
			return Resources.ActionNoBitmap();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetPictureImage(object s, object image) => ((PictureBox)s).Image = (Image)image;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetMachineCode(object s) => ((LicenseValidator)s).GetMachineCode();

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object BuildActivationCode(object s, object machineCode) => ((LicenseValidator)s).BuildActivationCode((string)machineCode);

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ExitApplication()
		{
			Application.Exit();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static DialogResult ShowMessage(object s, object caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return MessageBox.Show((string)s, (string)caption, buttons, icon);
		}

		/// <summary>
		/// Calls SaveKey on the manager; HandleActivationResult passes the Title returned by the
		/// server, not the text typed in txtSn.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetSerialOnRecord(object s, object key) => ((LicenseManager)s).SaveKey((string)key);

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetTimerEnabled(object s, bool enabled) => ((System.Windows.Forms.Timer)s).Enabled = enabled;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object TrimText(object s) => ((string)s).Trim();

		/// <summary>
		/// The value read from the ProductKey is what ComputeExpectedCode receives in
		/// OnActivateClick.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetRecordData(object s) => ((ProductKey)s).GetLanguage();

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ComputeExpectedCode(object s, object data) => ((LicenseValidator)s).ComputeExpectedCode((string)data);

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool VerifyActivation(object s, object expectedCode, object machineCode) => ((LicenseValidator)s).VerifyActivation((string)expectedCode, (string)machineCode);

		/// <summary>
		/// Calls BindToServer with a field name and value; OnActivateClick passes "key" and the
		/// serial text and casts the result to TitledModel.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object LookupRecordValue(object s, object name, object value) => ((LicenseActivator)s).BindToServer((string)name, (string)value);

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetHelpBaseUrl()
		{
			// OnHelpClick appends a fixed relative path to this value without adding any
			// separator.
			return UpdateChecker2.GetServerUrl();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ShowHelpWindow(object s) => ((Control)s).Show();

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetClipboardText()
		{
			// Clipboard.GetText returns an empty string when the clipboard holds no text, so
			// OnSerialMouseDown's trim never sees null from here.
			return Clipboard.GetText();
		}

		/// <summary>
		/// OnSerialMouseDown accepts clipboard text only when this value equals "V3".
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetVersionTag(object s) => ((ProductKey)s).ProductCode;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static Type GetTypeFromHandle(RuntimeTypeHandle s)
		{
			return Type.GetTypeFromHandle(s);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SuspendControlLayout(object s) => ((Control)s).SuspendLayout();

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddTimerTick(object s, object handler) => ((System.Windows.Forms.Timer)s).Tick += (EventHandler)handler;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetControlLocation(object s, Point location) => ((Control)s).Location = location;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetControlName(object s, object name) => ((Control)s).Name = (string)name;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetControlSize(object s, Size size) => ((Control)s).Size = size;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetTabIndex(object s, int index) => ((Control)s).TabIndex = index;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetLabelTextAlign(object s, ContentAlignment alignment) => ((System.Windows.Forms.Label)s).TextAlign = alignment;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetPictureSizeMode(object s, PictureBoxSizeMode mode) => ((PictureBox)s).SizeMode = mode;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetPictureTabStop(object s, bool tabStop) => ((PictureBox)s).TabStop = tabStop;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetToolTipText(object s, object control, object text) => ((ToolTip)s).SetToolTip((Control)control, (string)text);

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetToolTipInitialDelay(object s, int delay) => ((ToolTip)s).InitialDelay = delay;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetToolTipIsBalloon(object s, bool isBalloon) => ((ToolTip)s).IsBalloon = isBalloon;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddClickHandler(object s, object handler) => ((Control)s).Click += (EventHandler)handler;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetButtonVisualStyle(object s, bool useVisualStyle) => ((ButtonBase)s).UseVisualStyleBackColor = useVisualStyle;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetTextBoxReadOnly(object s, bool readOnly) => ((TextBoxBase)s).ReadOnly = readOnly;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetFormClientSize(object s, Size size) => ((Form)s).ClientSize = size;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetControlCollection(object s) => ((Control)s).Controls;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddControlToCollection(object s, object control) => ((Control.ControlCollection)s).Add((Control)control);

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetResourceObject(object s, object name) => ((System.Resources.ResourceManager)s).GetObject((string)name);

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetFormIcon(object s, object icon) => ((Form)s).Icon = (Icon)icon;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetFormMaximizeBox(object s, bool value) => ((Form)s).MaximizeBox = value;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetFormMinimizeBox(object s, bool value) => ((Form)s).MinimizeBox = value;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetFormStartPosition(object s, FormStartPosition position) => ((Form)s).StartPosition = position;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddFormLoadHandler(object s, object handler) => ((Form)s).Load += (EventHandler)handler;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ResumeControlLayout(object s, bool performLayout) => ((Control)s).ResumeLayout(performLayout);

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void PerformControlLayout(object s) => ((Control)s).PerformLayout();
		/// <summary>
		/// The designer-built layout is created here; OnFormLoad runs later, when the form is first
		/// shown.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal ActivationForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hides 8 characters of a serial for display, counted from the end. For a 29-character
        /// serial, start is 29 - 17 = 12, so characters 12 to 19 become asterisks. Replace swaps
        /// every occurrence of that 8-character text, so an identical run elsewhere in the serial
        /// is hidden too.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private String MaskSerial(String serial)
        {
            // A serial shorter than 20 characters is displayed as an empty box.
            if (GetStringLength(serial) < 20) { return ""; }

            String middle = (String)SubstringOf(serial, serial.Length - 17, 8);
			return serial.Replace(middle, "********");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Boolean IsMaskedSerial(String serial)
        {
            // Recognises MaskSerial's output by reading 10 characters starting at Length - 18.
            // That span covers the 8 asterisks plus one character on each side, so it matches only
            // when the original serial had '-' just before and just after the hidden run.
            if (serial.Length >= 20)
            {
                if (((string)SubstringOf(serial, GetStringLength(serial) - 18, 10) == "-********-"))
                {
                    return true; 
                }
            }
        
            return false;
        }

        /// <summary>
        /// Runs once when the form loads and fills the title, status image, status text and machine
        /// code.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OnFormLoad(Object sender, EventArgs e)
		{
			// Appends the program name to the designer title.
			Text = (string)GetControlText(this) + " - " + UpdateChecker2.SoftName;

			ModelBase licenseInfo = (ModelBase)ReadActivationRecord(MainProgram.UpdateService);
			// Position 1 is treated as activated; any other value shows the inactive image and
			// keeps the designer's "not activated" text in lblInfo.
			if (licenseInfo.Position == 1)
			{
				pbIcon.Image = (Image)GetActiveStatusImage();
				String keySource = (String)GetSerialNumber(MainProgram.UpdateService);
				// "KEY" means activation by serial, so the saved key is shown masked; any other
				// value is shown in parentheses in lblInfo as the activating user name.
				if (StringEquals(keySource.ToUpper(), "KEY"))
				{
					txtSn.Text = MaskSerial(MainProgram.UpdateService.licenseKey);
					lblInfo.Text = (string)ConcatTwoStrings(licenseInfo.Label, ",当前是通过文本框中的序列号来激活.");
				}
				else SetControlText(lblInfo, ConcatFourStrings(licenseInfo.Label, ",当前激活通行证用户名 (", keySource, ")"));
			}
			else
			{
				SetPictureImage(pbIcon, GetInactiveStatusImage());
			}

			// The machine-code box is filled in both states, so the code is available whether or
			// not the program is activated.
			LicenseValidator validator = new LicenseValidator();
			SetControlText(txtUss, BuildActivationCode(validator, GetMachineCode(validator)));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OnCloseTimerTick(object sender, EventArgs e) => 
			ExitApplication();

		/// <summary>
		/// Acts on the server's reply. Position -1 and 0 show Label as an error. Any value other
		/// than -1, 0 or 1 is ignored silently. Position 1 with an empty Title shows Label as
		/// information and saves nothing. Position 1 with a non-empty Title saves that Title as the
		/// key, switches to the active image, shows the success notice and starts the exit timer.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void HandleActivationResult(TitledModel result)
        {
			if (result.Position == -1)
            {
                ShowMessage(result.Label, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (result.Position == 0)
            {
                ShowMessage(result.Label, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (result.Position != 1)
			{
				return;
			}

            if (StringEquals(result.Title, ""))
            {
                ShowMessage(result.Label, "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The key is saved before the message box, so it is stored even if the user closes the
            // program while the notice is open.
            SetSerialOnRecord(MainProgram.UpdateService, result.Title);

            SetPictureImage(pbIcon, Resources.ActionYesBitmap());

            // The message box is modal, so closeTimer starts only after the user dismisses it, and
            // the application exits on its first tick.
            ShowMessage("激活成功.现在将自动关闭,\n\n待下次运行本软件将改为已激活状态.", "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);

            SetTimerEnabled(closeTimer, true);
		}

        /// <summary>
        /// Validates the serial locally and contacts the server only when it belongs to this
        /// machine.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OnActivateClick(Object sender, EventArgs e) { TitledModel result;

			// The trimmed text is written back to the box, so every later read of txtSn sees the
			// value without surrounding spaces.
			SetControlText(txtSn, TrimText(txtSn.Text));

			if (StringEquals(GetControlText(txtSn), ""))
			{
                ShowMessage("没填写序列号,必须填写序列号才能激活", "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
			}

			// Blocks activation with the masked text that OnFormLoad shows for an already
			// activated serial.
			if (IsMaskedSerial((String)GetControlText(txtSn)))
			{
				ShowMessage("当前输入的序列号是经过加密显示的,必须填写原始的序列号才能继续", "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}

			LicenseValidator validator = new LicenseValidator();
			// Parses the entered serial; ComputeExpectedCode uses the value read from it, and
			// VerifyActivation compares that against this machine's code.
			ProductKey productKey = new ProductKey(txtSn.Text);

			String expectedCode = (String)ComputeExpectedCode(validator, GetRecordData(productKey));
			String machineCode = validator.GetMachineCode();

			if (VerifyActivation(validator, expectedCode, machineCode))
			{
				// The LicenseActivator is built with a fixed constructor argument and receives the
				// serial under the name "key".
				result = (TitledModel)LookupRecordValue(new LicenseActivator("g3fcPTaHDE"), "key", GetControlText(txtSn));
				HandleActivationResult(result);
				return;
			}

            // Reached when the serial does not belong to this computer; no server call is made.
            MessageBox.Show("当前输入的序列号不是您这台电脑的,无法使用", "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}

		/// <summary>
		/// Opens a new non-modal help window on each click, so repeated clicks open several
		/// windows.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OnHelpClick(Object sender, EventArgs e) { HelpForm helpForm;

			helpForm = new HelpForm();

			// Builds the help address by concatenating the server base with a fixed page path and
			// query string.
			String helpUrl = (String)ConcatTwoStrings(GetHelpBaseUrl(), "soft_data.aspx?pv=help&pn=shop_sn");
			// Loads the page with a fixed window title and the number 350, which goes to
			// LoadFromUrl unchanged.
			helpForm.LoadFromUrl("激活码激活相关帮助", helpUrl, 350);
            ShowHelpWindow(helpForm);
		}

		/// <summary>
		/// Any mouse button press inside txtSn reads the clipboard. If the trimmed text parses as a
		/// ProductKey whose ProductCode is "V3", it replaces the box's text; otherwise the box is
		/// left unchanged.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OnSerialMouseDown(Object sender, MouseEventArgs e) { String clipboardText;

			clipboardText = (String)TrimText(GetClipboardText());
			if (StringEquals(GetVersionTag(new ProductKey(clipboardText)), "V3"))
			{
				SetControlText(txtSn, clipboardText);
			}
		}

		/// <summary>
		/// Releases the timer and tooltip through components, then the form's own resources.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void Dispose(Boolean disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

		/// <summary>
		/// Creates the controls and sets their layout and tooltips, and wires the closeTimer Tick,
		/// both button Clicks, the txtSn MouseDown and the form Load handlers. Layout is suspended
		/// while properties are set and resumed at the end. pbIcon is bracketed by BeginInit and
		/// EndInit. The form has a fixed border, no maximize or minimize box, starts centred on
		/// screen, and takes its icon from the "$this.Icon" resource.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void InitializeComponent() { System.ComponentModel.ComponentResourceManager resources;

			components = new System.ComponentModel.Container();
			resources = new System.ComponentModel.ComponentResourceManager(GetTypeFromHandle(typeof(ActivationForm).TypeHandle));
			closeTimer = new System.Windows.Forms.Timer(components);
			lblInfo = new System.Windows.Forms.Label();
			pbIcon = new System.Windows.Forms.PictureBox();
			toolTip = new System.Windows.Forms.ToolTip(components);
			btnHelp = new System.Windows.Forms.Button();
			btnActSn = new System.Windows.Forms.Button();
			txtSn = new System.Windows.Forms.TextBox();
			label1 = new System.Windows.Forms.Label();
			label2 = new System.Windows.Forms.Label();
			txtUss = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)pbIcon).BeginInit();
			SuspendControlLayout(this);

			AddTimerTick(closeTimer, new System.EventHandler(OnCloseTimerTick));

			SetControlLocation(lblInfo, new System.Drawing.Point(59, 128));
			SetControlName(lblInfo, "lInfo");
			SetControlSize(lblInfo, new System.Drawing.Size(438, 18));
			SetTabIndex(lblInfo, 106);
			SetControlText(lblInfo, "当前还未激活,请购买后输入您的序列号即可激活.");
			SetLabelTextAlign(lblInfo, System.Drawing.ContentAlignment.MiddleCenter);

			SetControlLocation(pbIcon, new System.Drawing.Point(41, 31));
			pbIcon.Name = "pbIcon";
			pbIcon.Size = new System.Drawing.Size(64, 64);
			SetPictureSizeMode(pbIcon, PictureBoxSizeMode.AutoSize);
			pbIcon.TabIndex = 110;
			SetPictureTabStop(pbIcon, false);
			SetToolTipText(toolTip, pbIcon, "当前激活状态\r\n未激活为黑白的\r\n已激活为彩色的");

			toolTip.AutoPopDelay = 5000;
			SetToolTipInitialDelay(toolTip, 1);
			SetToolTipIsBalloon(toolTip, true);
			toolTip.ReshowDelay = 100;

			SetControlLocation(btnHelp, new System.Drawing.Point(309, 90));
			btnHelp.Name = "btnHelp";
			SetControlSize(btnHelp, new System.Drawing.Size(86, 23));
			SetTabIndex(btnHelp, 3);
			btnHelp.Text = "相关帮助";
			SetToolTipText(toolTip, btnHelp, "关于序列号和激活的相关帮助.\r\n如果您不明白序列号,请参考此帮助.");
			btnHelp.UseVisualStyleBackColor = true;
			AddClickHandler(btnHelp, new System.EventHandler(OnHelpClick));

			btnActSn.Location = new System.Drawing.Point(198, 90);
			SetControlName(btnActSn, "btnActSn");
			SetControlSize(btnActSn, new System.Drawing.Size(92, 23));
			SetTabIndex(btnActSn, 2);
			btnActSn.Text = "开始激活";
			SetToolTipText(toolTip, btnActSn, "填写序列号后点这个按钮可激活.\r\n建议用复制粘贴的方法,避免输错");
			SetButtonVisualStyle(btnActSn, true);
			AddClickHandler(btnActSn, new System.EventHandler(OnActivateClick));

			SetControlLocation(txtSn, new System.Drawing.Point(167, 59));
			SetControlName(txtSn, "txtSn");
			SetControlSize(txtSn, new System.Drawing.Size(312, 21));
			SetTabIndex(txtSn, 1);
			txtSn.MouseDown += new System.Windows.Forms.MouseEventHandler(OnSerialMouseDown);

			label1.AutoSize = true;
			SetControlLocation(label1, new System.Drawing.Point(120, 62));
			SetControlName(label1, "label1");
			SetControlSize(label1, new System.Drawing.Size(41, 12));
			SetTabIndex(label1, 111);
			SetControlText(label1, "序列号");

			label2.AutoSize = true;
			SetControlLocation(label2, new System.Drawing.Point(120, 37));
			SetControlName(label2, "label2");
			label2.Size = new System.Drawing.Size(41, 12);
			label2.TabIndex = 112;
			label2.Text = "机器码";

			txtUss.Location = new System.Drawing.Point(168, 32);
			SetControlName(txtUss, "txtUss");
			SetTextBoxReadOnly(txtUss, true);
			SetControlSize(txtUss, new System.Drawing.Size(311, 21));
			SetTabIndex(txtUss, 113);

			this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			SetFormClientSize(this, new System.Drawing.Size(546, 180));
			((System.Windows.Forms.Control.ControlCollection)GetControlCollection(this)).Add(txtUss);
			((System.Windows.Forms.Control.ControlCollection)GetControlCollection(this)).Add(label2);
			AddControlToCollection(GetControlCollection(this), label1);
			AddControlToCollection(GetControlCollection(this), btnHelp);
			AddControlToCollection(this.Controls, btnActSn);
			AddControlToCollection(GetControlCollection(this), txtSn);
			AddControlToCollection(this.Controls, lblInfo);
			this.Controls.Add(pbIcon);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			SetFormIcon(this, (Icon)GetResourceObject(resources, "$this.Icon"));
			SetFormMaximizeBox(this, false);
			SetFormMinimizeBox(this, false);
			Name = "ifrmActSn";
			SetFormStartPosition(this, FormStartPosition.CenterScreen);
			this.Text = "正版激活";
			AddFormLoadHandler(this, new System.EventHandler(OnFormLoad));
			((System.ComponentModel.ISupportInitialize)pbIcon).EndInit();
			ResumeControlLayout(this, false);
			PerformControlLayout(this);
		}

	}
}
