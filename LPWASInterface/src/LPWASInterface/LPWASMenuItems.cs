using System;
using System.Collections;

namespace LPWASInterface
{
	/// <summary>
	/// One entry of a menu: the link's text, address and target, and a description.
	/// </summary>
	public class LPWASMenuItem
	{
		public string Text;
		public string Url;
		public string Target;
		public string Description;

		public LPWASMenuItem(string text, string url, string target, string description)
		{
			Text		= text;
			Url			= url;
			Target		= target;
			Description	= description;
		}
	}

	/// <summary>
	/// The entries of one menu (reports, view and modify, tools).
	/// </summary>
	public class LPWASMenuItems : CollectionBase
	{
		public void Add(LPWASMenuItem obj)
		{
			List.Add(obj);
		}
		public LPWASMenuItem Get(int index)
		{
			return List[index] as LPWASMenuItem;
		}
	}
}
