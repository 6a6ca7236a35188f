using System;

namespace LpWeb
{
	/// <summary>
	/// A manual activation. sKey1 and sKey3 are the missing parts of the ticket key
	/// sKey1 + "TICKET_KEY_PART" + sKey3 that the service and its clients share.
	/// </summary>
	public class ManualActivation
	{
		public static string sKey1 = "", sKey3 = "";
	}
}
