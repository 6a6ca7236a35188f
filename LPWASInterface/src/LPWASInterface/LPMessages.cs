using System;

namespace LPWASInterface
{
	/// <summary>
	/// Language text ids used by name (LPWASRestartService).
	/// </summary>
	public enum LPMessages
	{
		lp_tool_tool_userconfiglog = 28,
		lp_tool_tool_restart_service = 298,
		lp_tool_text_restart_service_info = 299
	}
}
