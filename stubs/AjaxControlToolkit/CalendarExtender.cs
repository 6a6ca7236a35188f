// Stand-in for AjaxControlToolkit's CalendarExtender, written for this project from the markup and
// code that use it; it is not the maker's code. It needs no ScriptManager: it registers a small
// script with the page's server form. Clicking into (or focusing) the target text box opens a
// month calendar below it; picking a day writes the date into the box in Format.
using System;
using System.Globalization;
using System.Web;
using System.Web.UI;

namespace AjaxControlToolkit
{
    /// <summary>
    /// Client-side date picker for the text box named by TargetControlID.
    /// </summary>
    public class CalendarExtender : Control
    {
        private const string Script =
            "var AjaxCalendar={\n" +
            "attach:function(id,f){var t=document.getElementById(id);if(t)t.onclick=t.onfocus=function(){AjaxCalendar.show(t,f,new Date());};},\n" +
            "show:function(t,f,d){var c=AjaxCalendar.box;\n" +
            " if(!c){c=AjaxCalendar.box=document.createElement('div');c.className='ajax__calendar';\n" +
            "  c.style.cssText='position:absolute;background:#fff;border:1px solid #888;padding:2px;font:11px sans-serif;z-index:1000';document.body.appendChild(c);\n" +
            "  document.addEventListener('mousedown',function(e){var n=e.target;while(n&&n!=c&&n!=AjaxCalendar.target)n=n.parentNode;if(!n)c.style.display='none';});}\n" +
            " AjaxCalendar.target=t;\n" +
            " var y=d.getFullYear(),m=d.getMonth(),first=new Date(y,m,1).getDay(),days=new Date(y,m+1,0).getDate(),r=t.getBoundingClientRect();\n" +
            " var h='<table><tr><td><a href=\"#\" data-m=\"-1\">&lt;</a></td><td colspan=\"5\" align=\"center\">'+AjaxCalendar.format(d,'MM / yyyy')+'</td><td><a href=\"#\" data-m=\"1\">&gt;</a></td></tr><tr>'+'SMTWTFS'.replace(/./g,'<td>$&</td>')+'</tr><tr>';\n" +
            " for(var i=0;i<first;i++)h+='<td></td>';\n" +
            " for(var k=1;k<=days;k++){h+='<td><a href=\"#\" data-d=\"'+k+'\">'+k+'</a></td>';if((first+k)%7==0)h+='</tr><tr>';}\n" +
            " c.innerHTML=h+'</tr></table>';\n" +
            " c.style.left=(r.left+window.pageXOffset)+'px';c.style.top=(r.bottom+window.pageYOffset)+'px';c.style.display='block';\n" +
            " c.onclick=function(e){var a=e.target,v=a.getAttribute('data-d');\n" +
            "  if(a.getAttribute('data-m'))AjaxCalendar.show(t,f,new Date(y,m+(+a.getAttribute('data-m')),1));\n" +
            "  else if(v){t.value=AjaxCalendar.format(new Date(y,m,+v),f);c.style.display='none';}\n" +
            "  return false;};},\n" +
            "format:function(d,f){function p(n){return n<10?'0'+n:''+n;}\n" +
            " return f.replace(/yyyy|yy|MM|M|dd|d/g,function(s){switch(s){case 'yyyy':return ''+d.getFullYear();case 'yy':return p(d.getFullYear()%100);\n" +
            "  case 'MM':return p(d.getMonth()+1);case 'M':return ''+(d.getMonth()+1);case 'dd':return p(d.getDate());default:return ''+d.getDate();}});}};\n";

        /// <summary>
        /// ID of the text box, in the same naming container as this control.
        /// </summary>
        public string TargetControlID
        {
            get { return (string)ViewState["TargetControlID"] ?? ""; }
            set { ViewState["TargetControlID"] = value; }
        }

        /// <summary>
        /// Date format written into the text box, with the tokens yyyy, yy, MM, M, dd and d (e.g.
        /// dd.MM.yyyy); the server culture's short date pattern when not set.
        /// </summary>
        public string Format
        {
            get { return (string)ViewState["Format"] ?? CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern; }
            set { ViewState["Format"] = value; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Control target = NamingContainer.FindControl(TargetControlID);
            if (target == null)
                throw new HttpException("CalendarExtender '" + ID + "': no control '" + TargetControlID + "'");
            Page.ClientScript.RegisterClientScriptBlock(typeof(CalendarExtender), "AjaxCalendar", Script, true);
            Page.ClientScript.RegisterStartupScript(typeof(CalendarExtender), ClientID,
                "AjaxCalendar.attach('" + target.ClientID + "','" + HttpUtility.JavaScriptStringEncode(Format) + "');", true);
        }
    }
}
