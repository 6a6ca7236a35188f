// The script of the View & Modify pages.

// The grids' info box (BrimeVik.GridViewFrame sets it on the rows' links): the server writes the
// row's fields into a file (LPWASAjaxHandler.CreateXML4InfoBox), whose InfoBox part is shown beside
// the link until the mouse leaves it.
var InfoBoxLink = null;
function ShowInfoBox(placeholderId, link) {
	InfoBoxLink = link;
	LPWASAjaxHandler.CreateXML4InfoBox(link.href, navigator.appName, function (res) {
		if (InfoBoxLink != link || !res.value) return;
		var x = new XMLHttpRequest();
		x.open('GET', res.value + '?' + new Date().getTime());
		x.onload = function () {
			var m = /<InfoBox>([\s\S]*)<\/InfoBox>/.exec(x.responseText), box = document.getElementById(placeholderId), r = link.getBoundingClientRect();
			if (!m || InfoBoxLink != link) return;
			box.innerHTML = m[1];
			box.style.left = (r.right + window.pageXOffset + 8) + 'px';
			box.style.top = (r.top + window.pageYOffset) + 'px';
			box.style.display = 'block';
		};
		x.send();
	});
}
function CloseInfoBox() {
	InfoBoxLink = null;
	document.getElementById('InfoBoxPlaceholder').style.display = 'none';
}

// "Cancel licence check" puts -1 into the days (read-only); unticked the days are empty again.
function CancelLicenceCheck(box, daysId) {
	var check = box.tagName == 'INPUT' ? box : box.getElementsByTagName('input')[0], days = document.getElementById(daysId);
	days.value = check.checked ? '-1' : '';
	days.readOnly = check.checked;
}
