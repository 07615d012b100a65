/*
 * Answers membership questions for built-in Windows groups using a principal captured once in a
 * static field. Every role check calls Init first, which sets the app domain's principal policy
 * and caches Thread.CurrentPrincipal. Later checks reuse that cached principal, so they reflect
 * the thread that first triggered Init.
 */
using System;

using System.Security.Principal;
using System.Threading;

namespace Caltetix.HA.MidBase.Util
{
	public class LogOnUser
	{
		/// <summary>
		/// Null until the first role check, then kept for the life of the app domain.
		/// </summary>
		private static WindowsPrincipal princ = null ;

		private static void Init()
		{
			if(princ == null)
			{
				AppDomain currentDomain = System.AppDomain.CurrentDomain;
				currentDomain.SetPrincipalPolicy(System.Security.Principal.PrincipalPolicy.WindowsPrincipal);
				// The WindowsPrincipal policy gives the thread a WindowsPrincipal, which this cast
				// requires.
				princ = (WindowsPrincipal)Thread.CurrentPrincipal;
			}
		}

		public static string GetLogOnUserName()
		{
			// This reads the environment rather than princ, so it needs no Init call.
			return System.Environment.UserName;
		}


		public static bool IsAdministrator()
		{
			Init();
			return princ.IsInRole(WindowsBuiltInRole.Administrator);
		}

		public static bool IsUser()
		{
			Init();
			return princ.IsInRole(WindowsBuiltInRole.User);
		}

		public static bool IsGuest()
		{
			Init();
			return princ.IsInRole(WindowsBuiltInRole.Guest);
		}

		public static bool IsPowerUser()
		{
			Init();
			return princ.IsInRole(WindowsBuiltInRole.PowerUser);
		}

		public static bool IsAccountOperator()
		{
			Init();
			return princ.IsInRole(WindowsBuiltInRole.AccountOperator);
		}

		public static bool IsSystemOperator()
		{
			Init();
			return princ.IsInRole(WindowsBuiltInRole.SystemOperator);
		}

		public static bool IsPrintOperator()
		{
			Init();
			return princ.IsInRole(WindowsBuiltInRole.PrintOperator);
		}

		public static bool IsBackupOperator()
		{
			Init();
			return princ.IsInRole(WindowsBuiltInRole.BackupOperator);
		}

		public static bool IsReplicator()
		{
			Init();
			return princ.IsInRole(WindowsBuiltInRole.Replicator);
		}
	}
}
