using System;

namespace LpWeb
{
	/// <summary>
	/// The codes of the service: Returncode of LPResult, tblWASRequest.Result and tblHistory.Result.
	/// 0 is success, 3xxx are errors; doRollback writes the history results 101 (activation undone),
	/// 102 (refresh undone) and 103.
	/// </summary>
	public enum LpWebErrorCodes
	{
		LPW_ERR_Success				= 0,
		/// <summary>history: the register request is acknowledged</summary>
		LPW_ERR_RR_Success_ACK		= 103,
		LPW_ERR_UnknownRequestType	= 3001,
		/// <summary>the module is not one of the project's</summary>
		LPW_ERR_UnknownModule		= 3002,
		/// <summary>no activation of the entry key for the project and module</summary>
		LPW_ERR_UnknownEntryKey		= 3003,
		LPW_ERR_Locked				= 3004,
		/// <summary>Tries reached MaxTries (or the project's default)</summary>
		LPW_ERR_TriesExhausted		= 3005,
		LPW_ERR_UnknownAck			= 3007,
		/// <summary>the request has none of the project's installation code types</summary>
		LPW_ERR_NoInstCode			= 3008,
		/// <summary>the request is in progress (tblWASRequest.Result), or the database failed</summary>
		LPW_ERR_Database			= 3009,
		/// <summary>the ticket is invalid or expired</summary>
		LPW_ERR_AccessDenied		= 3014,
		LPW_ERR_Unknown				= 3999
	}

	/// <summary>
	/// The request types of LPRequest.Requesttype and tblToAcknowledge.AckType.
	/// </summary>
	public enum RequestType
	{
		GetNewActivation	= 1,
		LockApplication		= 2,
		RefreshActivation	= 3,
		RefreshDemo			= 4,
		ExternalActivation	= 5,
		RegisterRequest		= 6,
		ActivationRequest	= 7
	}

	/// <summary>
	/// tblHistory.Active
	/// </summary>
	public enum HResultState
	{
		notactiv	= 0,
		activ		= 1
	}
}
