// PLACEHOLDER: replaced by the real cabinet writer (helper)
using System;
namespace Caltetix.HA.MidBase.Util
{
	public enum CabStatus { IDLE, CREATING }
	public class CabUtilException : Exception { public int ErrorCode { get; private set; } public CabUtilException(int code, string message) : base(message) { ErrorCode = code; } }
	public static class CabUtil
	{
		public static CabStatus Status() { return CabStatus.IDLE; }
		public static void CreateCabByFile(string fileName, string cabFileName) { throw new NotImplementedException(); }
	}
}
