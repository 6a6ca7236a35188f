/*
 * Builds the list of installation code types for a project and turns each one into a web list
 * item. ReadInstCodeTypes fills the collection from the project's normal codes. It can then merge
 * in the check codes, flagging entries that already exist and appending the rest. The two
 * AsListItem properties add the CheckInstCode CSS class to flagged entries.
 */
using System;
using System.Collections;

namespace LPWASInterface
{
	public class LPWASInstCodeType
	{
		private int iType;
		private bool bIsCheckType;
		public int Type
		{
			get{return iType;}
			set{iType = value;}
		}	
		public bool IsCheckType
		{
			get{return bIsCheckType;}
			set{bIsCheckType = value;}
		}	

		public System.Web.UI.WebControls.ListItem AsListItem
		{
			get
			{
				System.Web.UI.WebControls.ListItem retVal = new System.Web.UI.WebControls.ListItem(Type.ToString(), Type.ToString());
				if(IsCheckType)
				{
					retVal.Attributes.Add("class", "CheckInstCode");
				}
				return retVal;
			}
		}

		/// <summary>
		/// The text is the type number and the value is empty.
		/// </summary>
		public System.Web.UI.WebControls.ListItem AsListItemWithoutValue
		{
			get
			{
				System.Web.UI.WebControls.ListItem retVal = new System.Web.UI.WebControls.ListItem(Type.ToString(), "");
				if(IsCheckType)
				{
					retVal.Attributes.Add("class", "CheckInstCode");
				}
				return retVal;
			}
		}

		public LPWASInstCodeType(int type, bool isCheckType)
		{
			iType			= type;
			bIsCheckType	= isCheckType;
		}
	}

	public class LPWASInstCodeTypes : CollectionBase
	{
		public LPWASInstCodeType this[int index]
		{
			get{	return List[index] as LPWASInstCodeType;			}
			set{List[index] = value;			}
		}

		public LPWASInstCodeTypes()
		{

		}

		public void Add(LPWASInstCodeType obj)
		{
			List.Add(obj);
		}

		/// <summary>
		/// Rebuilds the list from scratch. For example, InstCodes {3,5} and CheckInstCodes {5,7}
		/// with showCheckInstCodes true give 3, then 5 (flagged), then 7 (flagged). Every code
		/// passes through Convert.ToInt16, so a value that is not numeric or lies outside the Int16
		/// range throws.
		/// </summary>
		public void ReadInstCodeTypes(LpWeb.WebProject prj, bool showCheckInstCodes)
		{
			this.Clear();
			// read normal InstCodes
			for(int i = 0; i < prj.InstCodes.Count; i++)
			{
				this.Add(new LPWASInstCodeType(Convert.ToInt16(prj.InstCodes[i]), false));
			}
			if(showCheckInstCodes)
			{
				// read extra check InstCodes
				bool isAdded;
				for(int j = 0; j < prj.CheckInstCodes.Count; j++)
				{
					isAdded = false;
					// check if this check InstCode is already in the list
					for(int ix = 0; ix < Count; ix++)
					{
						if(this[ix].Type == Convert.ToInt16(prj.CheckInstCodes[j]))
						{
							isAdded = true;
							this[ix].IsCheckType = true;
							break;
						}
					}
					if(isAdded == false)
						this.Add(new LPWASInstCodeType(Convert.ToInt16(prj.CheckInstCodes[j]), true));
				}
			}
		}

		public void Clear()
		{
			this.List.Clear();
		}
	}
}
