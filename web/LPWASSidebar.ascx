<%@ Control Language="C#" Inherits="LPWASInterface.LPWASSidebar" %>
<div id="divSidebar" runat="server"></div>
<script type="text/javascript">
// Shows or hides the sidebar parts inside box (the menu and its bar; in AS3.master also the
// master's column and bar) and keeps the state in the session for the next page.
function LPWASSidebarShow(box, show) {
	var e = box.getElementsByTagName('*');
	for (var i = 0; i < e.length; i++) {
		var c = e[i].className;
		if (c == 'menu' || c == 'menuhidden') e[i].className = show ? 'menu' : 'menuhidden';
		else if (c == 'ResizeBarImgReduce' || c == 'ResizeBarImgEnlarge') e[i].className = show ? 'ResizeBarImgReduce' : 'ResizeBarImgEnlarge';
	}
	if (window.LPWASAjaxHandler) LPWASAjaxHandler.ShowSideBar(show ? 'true' : 'false', function (res) { });
}
</script>
