// The module lists of the key pages. LPWebFrontend.DetermineModules gives the items' texts, each
// escaped as a URI component and separated by '|', the preselected one first; an item's value is
// its text up to " - " (the module ID). Refills the list and returns the number of items.
function LPWASFillList(select, list) {
	select.options.length = 0;
	var items = list ? list.split('|') : [];
	for (var i = 0; i < items.length; i++) {
		var text = decodeURIComponent(items[i]);
		select.options.add(new Option(text, text.split(' - ')[0]));
	}
	return items.length;
}
