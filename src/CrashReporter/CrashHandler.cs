/*
 * Constructing an instance subscribes it to Windows Forms thread exceptions and app-domain
 * unhandled exceptions. Each handler builds a text report from a labelled system-info header and
 * the exception's full text, target site, source and message, separated by blank lines. It then
 * passes the report to a feedback form, which is shown and started with it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;

namespace CrashReporter
{
	internal class CrashHandler
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal CrashHandler()
		{
			// Every instance subscribes again, so a second instance would show two forms for each
			// error.
			Application.ThreadException += new ThreadExceptionEventHandler(this.OnThreadException);
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(this.OnUnhandledException);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnThreadException(object sender, ThreadExceptionEventArgs e)
		{
			Exception exception = e.Exception;
			string text = string.Concat("线程级错误:", this.GetSystemInfo(), "\r\n\r\n");
			text = string.Concat(text, exception.ToString(), "\r\n\r\n");
			// A null TargetSite or Source is concatenated as an empty string, leaving a blank
			// section.
			text = string.Concat(text, exception.TargetSite, "\r\n\r\n");
			text = string.Concat(text, exception.Source, "\r\n\r\n");
			text = string.Concat(text, exception.Message, "\r\n\r\n");
			this.ShowErrorForm(text);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			Exception ex = e.ExceptionObject as Exception;
			// When the thrown object is not an Exception, no report is shown.
			if (ex == null)
			{
				return;
			}
			string text = string.Concat("进程级错误:", this.GetSystemInfo(), "\r\n\r\n");
			text = string.Concat(text, ex.ToString(), "\r\n\r\n");
			text = string.Concat(text, ex.TargetSite, "\r\n\r\n");
			text = string.Concat(text, ex.Source, "\r\n\r\n");
			text = string.Concat(text, ex.Message, "\r\n\r\n");
			// The process ends when this handler returns, and this thread may have no message loop: the
			// report runs one of its own until it is closed.
			Application.Run(this.ShowErrorForm(text));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetSystemInfo()
		{
			return "" + "本软件识标:" + AppInfo.UpdateChecker2.AppProductName + "\r\n"
				+ "本软件版本:" + AppInfo.UpdateChecker2.AppVersion + "\r\n"
				+ "微构架版本:Net4.5 CV\r\n"
				+ "操作系统:" + this.GetOsDescription() + "\r\n";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetOsDescription()
		{
			string text = Environment.OSVersion.VersionString;
			// This checks the operating system's bitness, not the process's, so a 32-bit process
			// on 64-bit Windows still reports 64Bit.
			if (Environment.Is64BitOperatingSystem)
			{
				text = string.Concat(text, " 64Bit");
			}
			else
			{
				text = string.Concat(text, " 32Bit");
			}
			return text;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private SoftwareFeedback.FeedbackForm ShowErrorForm(string report)
		{
			SoftwareFeedback.FeedbackForm feedbackForm = new SoftwareFeedback.FeedbackForm();
			feedbackForm.Show();
			feedbackForm.BeginFeedback(-1, report);
			// The form is returned for the process-level path to pass to Application.Run; the
			// thread-level path ignores it.
			return feedbackForm;
		}
	}
}
