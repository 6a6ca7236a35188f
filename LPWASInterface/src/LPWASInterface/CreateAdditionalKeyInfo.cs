/*
 * Bundles three ASP.NET DropDownList control references behind read-write properties, so they can
 * be passed around as one object; nothing here fills or reads the lists.
 */
using System.Web.UI.WebControls;

namespace LPWASInterface
{
      public class CreateAdditionalKeyInfo
      {
          /// <summary>
          /// Each field starts null, so its property returns null until it is assigned, and the
          /// setters accept null without checking.
          /// </summary>
          private DropDownList ddlProjects;
          private DropDownList ddlModules;
          private DropDownList ddlInstCodeTypes;
            
          public DropDownList Projects
          {
              get { return ddlProjects; }
              set { ddlProjects = value; }
          }
          public DropDownList Modules
          {
              get { return ddlModules; }
              set { ddlModules = value; }
          }
          public DropDownList InstCodeTypes
          {
              get { return ddlInstCodeTypes; }
              set { ddlInstCodeTypes = value; }
          }
      }
}
