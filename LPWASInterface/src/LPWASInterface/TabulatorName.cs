namespace LPWASInterface
{
	/// <summary>
	/// The tabs of LPWASTabulators by name, as arguments of its Initialize.
	/// </summary>
	public static class TabulatorName
	{
		public const int Tools = LPWASTabulators.Scope_Tools;
	}
}
