/*
 * Carries a pair of drop-down list references, project and module, as one object; the serial
 * number page keeps it in session and reads both back.
 */
using System.Web.UI.WebControls;

namespace LPWASInterface
{
	public class CreateSerialnumberInfo
	{
		#region Fields
		private DropDownList ddlProjects = null;
		private DropDownList ddlModules = null;
		#endregion
		
		#region Properties
		public DropDownList Projects
		{
			get
			{
				return this.ddlProjects;
			}
			set
			{
				this.ddlProjects = value;
			}
		}

		public DropDownList Modules
		{
			get
			{
				return this.ddlModules;
			}
			set
			{
				this.ddlModules = value;
			}
		}
		#endregion
	}
}
