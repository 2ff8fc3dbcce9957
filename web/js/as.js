// Client script shared by the pages of the Activation Server (included by ASMaster.master and the
// stand-alone pages).

// The field of this form whose server ID ends in id (ASP.NET prefixes the IDs of controls inside the
// master page and its content).
function asField(id) {
    var f = document.getElementById(id);
    if (f) return f;
    var all = document.querySelectorAll("[id$='_" + id + "'], [name$='$" + id + "']");
    return all.length ? all[0] : null;
}

// Page buttons: write the verb (save, cancel, delete, copy, create, activate, start, search, export,
// report, saveAndShow, createList, saveTemplate, restart, reset, doCopy) into the master's hfBtnAction
// and post the form; the page's Page_Load dispatches on Master.BtnAction. With a question the verb is
// posted only when the user confirms it.
function btnAction(verb, question) {
    if (question && !confirm(question)) return false;
    asField("hfBtnAction").value = verb;
    document.forms[0].submit();
    return false;
}

// Enter in a text box posts the given verb (e.g. the quick search of the start page).
function btnActionOnEnter(e, verb) {
    if ((e || window.event).keyCode == 13) {
        btnAction(verb);
        return false;
    }
    return true;
}

// Grid delete icons of LicenseView (GridViewFrame calls them with the row's requested columns:
// deleteModule(idLicValueSet, idLicValueGroup, ModuleId, Desciption), deleteData(idLicValueSet,
// idLicValueGroup, idLicValuePart, Parameter)): ask the page's question, put the id into its hidden field
// and post the form.
function asDeleteRow(hidden, question, id, name, text) {
    var q = asField(question);
    if (q && q.value && !confirm(q.value.replace("(2)", name || "").replace("(3)", text || ""))) return;
    asField(hidden).value = id;
    document.forms[0].submit();
}
function deleteModule(set, group, module, text) { asDeleteRow("hfIdModule", "hfDeleteModuleQuestion", group, module, text); }
function deleteData(set, group, part, name) { asDeleteRow("hfIdData", "hfDeleteDataQuestion", part, name); }

// Info box of grid links (GridViewFrame, IsInfoBox): LPWASAjaxHandler.CreateXML4InfoBox writes the
// XML of the request/key behind the link and returns its path; its InfoBox element is HTML.
var asInfoBoxLink = null;
function ShowInfoBox(placeholder, link) {
    asInfoBoxLink = link;
    if (!window.MelriRa || !MelriRa.LPWASAjaxHandler) return;
    MelriRa.LPWASAjaxHandler.CreateXML4InfoBox(link.href, navigator.userAgent, function (r) {
        if (!r.value || asInfoBoxLink != link) return;
        var x = new XMLHttpRequest();
        x.open("GET", r.value + "?t=" + new Date().getTime(), true);
        x.onreadystatechange = function () {
            if (x.readyState != 4 || x.status != 200 || asInfoBoxLink != link) return;
            var m = /<InfoBox>([\s\S]*)<\/InfoBox>/.exec(x.responseText);
            var box = document.getElementById(placeholder);
            if (!m || !box) return;
            var pos = link.getBoundingClientRect();
            box.innerHTML = m[1];
            box.style.left = (pos.left + window.pageXOffset) + "px";
            box.style.top = (pos.bottom + window.pageYOffset + 4) + "px";
            box.style.display = "block";
        };
        x.send(null);
    });
}
function CloseInfoBox() {
    asInfoBoxLink = null;
    var box = document.getElementById("InfoBoxPlaceholder");
    if (box) box.style.display = "none";
}

// Popups (Lookup.aspx, FormMultipleSelection.aspx): the opener either watches the popup's status field
// (txtStatus "done" / tbToDo "close") and closes it, or opens it with asOpenPopup(url, done): then the
// popup calls done(status) itself and closes.
var asPopupDone = null;
function asOpenPopup(url, done) {
    asPopupDone = done;
    return window.open(url, "asPopup", "width=700,height=550,resizable=yes,scrollbars=yes");
}
function asPopupFinished(status) {
    if (status != "done" && status != "close") return;
    var opener = window.opener;
    if (opener && opener.asPopupDone) {
        opener.asPopupDone(status);
        opener.asPopupDone = null;
        window.close();
    }
}

// DropDownMultiBox: show or hide the table.
function ddmbSH() {
    var t = document.getElementById("ddmbDataTable");
    if (t) t.style.display = t.style.display == "none" ? "" : "none";
}
// DropDownMultiBox: the cells of text box and check box columns, serialised into the control's hidden
// field as the server reads them back: rows "#r_r#", cells "#c_c#", column and value "#v_v#".
function storeUserData() {
    var rows = parseInt(document.getElementById("ddmb_rowcount").value, 10);
    var cols = parseInt(document.getElementById("ddmb_columncount").value, 10);
    var data = "";
    for (var i = 0; i < rows; i++) {
        var row = "";
        for (var j = 0; j < cols; j++) {
            var t = document.getElementById("ddmb_textbox_" + i + "_" + j);
            var c = document.getElementById("ddmb_checkbox_" + i + "_" + j);
            if (t) row += "#c_c#" + j + "#v_v#" + t.value;
            else if (c) row += "#c_c#" + j + "#v_v#" + (c.checked ? "yes" : "no");
        }
        if (row) data += "#r_r#" + i + row;
    }
    document.getElementById(document.getElementById("ddmb_dataClientId").value).value = data;
}

// MultipleSelection: toggle every check box of the list together with the hidden "all" box.
function selectAll() {
    var all = asField("chkAll");
    all.checked = !all.checked;
    var div = all.parentNode;
    while (div.tagName != "DIV") div = div.parentNode;
    var boxes = div.querySelectorAll("input[type=checkbox]");
    for (var i = 0; i < boxes.length; i++) boxes[i].checked = all.checked;
}

// LPWASTabulators: the menu (ASMenu tabs, their groups and items) from the JSON that the control puts
// into div#menuJson; the visible items become links. While the tabs are disabled (forced password
// change: the control's Reports link is rendered without href) the entries are plain text.
function asRenderMenu(target) {
    var src = document.getElementById("menuJson");
    var box = document.getElementById(target);
    if (!src || !box) return;
    var tabs = JSON.parse(src.textContent || src.innerText);
    var legacy = src.parentNode;
    while (legacy && !(legacy.tagName == "LI" && legacy.className == "mainMenu")) legacy = legacy.parentNode;
    var reports = legacy ? legacy.getElementsByTagName("a")[0] : null;
    var enabled = !reports || !!reports.getAttribute("href");
    if (legacy) legacy.style.display = "none";

    function entry(title, url, description) {
        var e = document.createElement(url && enabled ? "a" : "span");
        e.textContent = title;
        if (url && enabled) e.href = url;
        if (description) e.title = description;
        return e;
    }
    var ul = document.createElement("ul");
    ul.className = "asTabs";
    for (var i = 0; i < tabs.length; i++) {
        var tab = tabs[i];
        var li = document.createElement("li");
        li.id = tab.id;
        li.className = "asTab";
        li.appendChild(entry(tab.title, tab.url));
        if (tab.groups) {
            var groups = document.createElement("div");
            groups.className = "asGroups";
            for (var g = 0; g < tab.groups.length; g++) {
                var list = document.createElement("ul");
                list.id = tab.groups[g].id;
                list.className = "asGroup";
                var items = tab.groups[g].items || [];
                for (var k = 0; k < items.length; k++) {
                    if (!items[k].visible) continue;
                    var item = document.createElement("li");
                    item.id = items[k].id;
                    item.appendChild(entry(items[k].title, items[k].url, items[k].description));
                    list.appendChild(item);
                }
                groups.appendChild(list);
            }
            li.appendChild(groups);
        }
        ul.appendChild(li);
    }
    box.appendChild(ul);
}

// LPWASSidebar: a click on the caption folds or unfolds the sidebar; the state is kept in the session
// through LPWASAjaxHandler.ShowSideBar (registered by ASMaster).
document.addEventListener("DOMContentLoaded", function () {
    var captions = document.querySelectorAll("div.menu .SidebarCaption, div.menuhidden .SidebarCaption");
    for (var i = 0; i < captions.length; i++) {
        captions[i].onclick = function () {
            var menu = this;
            while (menu.tagName != "DIV") menu = menu.parentNode;
            var show = menu.className == "menuhidden";
            menu.className = show ? "menu" : "menuhidden";
            if (window.MelriRa && MelriRa.LPWASAjaxHandler)
                MelriRa.LPWASAjaxHandler.ShowSideBar(show ? "true" : "false", function () { });
        };
    }
});
