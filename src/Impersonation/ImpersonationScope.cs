/*
 * Runs the current thread as another Windows account. ImpersonateUser logs the account on through
 * advapi32, duplicates its token, wraps the copy in a WindowsIdentity and begins impersonating it,
 * keeping the identity and the resulting context in fields. Undo later ends that impersonation and
 * releases the identity, so on one instance ImpersonateUser must succeed before Undo is called.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace Impersonation
{
	public class ImpersonationScope
	{
		[DllImport("advapi32.dll", EntryPoint = "LogonUserA")]
		public static extern int LogonUserA(string lpszUsername, string lpszDomain, string lpszPassword, int dwLogonType, int dwLogonProvider, ref IntPtr phToken);

		[DllImport("advapi32.dll", EntryPoint = "DuplicateToken", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern int DuplicateToken(IntPtr hToken, int impersonationLevel, ref IntPtr hNewToken);

		[DllImport("advapi32.dll", EntryPoint = "RevertToSelf", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern bool RevertToSelf();

		[DllImport("Kernel32.dll", EntryPoint = "CloseHandle", CharSet = CharSet.Auto)]
		public static extern bool CloseHandle(IntPtr handle);

		/// <summary>
		/// Returns true only when every native step succeeds and Impersonate yields a context. Both
		/// raw handles are closed before returning on every path that opened them, and on success
		/// the impersonation goes on through the WindowsIdentity built from the copy.
		/// </summary>
		public bool ImpersonateUser(string Domain, string Username, string Password)
		{
			IntPtr token = IntPtr.Zero;
			IntPtr impersonationToken = IntPtr.Zero;
			// Reverting first drops any impersonation already on the thread, so the logon runs as
			// the process's own account; if it fails, no handle is opened and the method returns
			// false.
			if (ImpersonationScope.RevertToSelf())
			{
				// These Win32 calls report success with a nonzero result and fill the ref handle.
				if (ImpersonationScope.LogonUserA(Username, Domain, Password, 2, 0, ref token) != 0)
				{
					if (ImpersonationScope.DuplicateToken(token, 2, ref impersonationToken) != 0)
					{
						this.identity = new WindowsIdentity(impersonationToken);
						this.impersonationContext = identity.Impersonate();
						if (this.impersonationContext != null)
						{
							ImpersonationScope.CloseHandle(token);
							ImpersonationScope.CloseHandle(impersonationToken);
							return true;
						}
					}
				}
			}
			// Reached after any failed step; a handle still Zero was never filled, so only filled
			// ones are closed.
			if (ImpersonationScope.HandleNotEqual(token, IntPtr.Zero))
			{
				ImpersonationScope.CloseHandle(token);
			}
			if (ImpersonationScope.HandleNotEqual(impersonationToken, IntPtr.Zero))
			{
				ImpersonationScope.CloseHandle(impersonationToken);
			}
			return false;
		}

		/// <summary>
		/// Throws if no impersonation has begun, because the context is still null. The identity,
		/// which the thread refers to while it runs as the account, is released after the undo.
		/// </summary>
		public void Undo()
		{
			ImpersonationScope.UndoImpersonation(this.impersonationContext);
			this.identity.Dispose();
		}

		internal static bool HandleNotEqual(IntPtr s, IntPtr ad)
		{
			return s != ad;
		}

		internal static void UndoImpersonation(object s)
		{
			((WindowsImpersonationContext)s).Undo();
		}

		/// <summary>
		/// Set by ImpersonateUser and read by Undo.
		/// </summary>
		private WindowsImpersonationContext impersonationContext;
		private WindowsIdentity identity;
	}
}
