using System;

namespace LPWASInterface
{
	/// <summary>
	/// Language text ids of the tool pages used by name.
	/// </summary>
	public enum LPMessages
	{
		lp_tool_header = 28,
		lp_tool_tool_restart_service = 298,
		lp_tool_text_restart_service_info = 299
	}
}
