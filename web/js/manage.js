// Page script of the "Manage" pages (activations, requests, keys, licence files, customers, users): the
// action verbs, confirmations, lookup and multi-select popups and the AjaxPro calls of these pages.
// Client ids carry the prefixes of their naming containers, so elements are found by the end of their id.

function mgEl(id) {
    return document.getElementById(id) || document.querySelector('[id$="_' + id + '"]') || document.querySelector('[id$="$' + id + '"]');
}

function mgVal(id) {
    var e = mgEl(id);
    return e ? e.value : '';
}

function mgSet(id, value) {
    var e = mgEl(id);
    if (!e) return;
    if (e.tagName == 'INPUT' || e.tagName == 'SELECT' || e.tagName == 'TEXTAREA') e.value = value; else e.textContent = value;
}

// Writes the verb into the master's hfBtnAction and posts the form; with the id of a hidden field holding a
// question, only when the user confirms it.
function mgAction(verb, questionId) {
    if (questionId && !confirm(mgVal(questionId))) return false;
    mgSet('hfBtnAction', verb);
    document.forms[0].submit();
    return false;
}

// The side channels of ManageCustomer: hfDoDelete says what the postback deletes.
function mgDoDelete(kind, questionId) {
    if (questionId && !confirm(mgVal(questionId))) return false;
    mgSet('hfDoDelete', kind);
    document.forms[0].submit();
    return false;
}

// ManageCustomer opened from a key's delete icon (?action=del): ask, then let the server unlink the key.
function mgAskKeyDelete() {
    if (mgVal('hfDelQ') == '' || mgVal('hfDelId') == '') return;
    if (confirm(mgVal('hfDelQ'))) mgDoDelete('key');
    else mgSet('hfDelId', '');
}

function mgShow(id, show) {
    document.getElementById(id).style.display = show ? '' : 'none';
    return false;
}

function mgCopyText(fromId, toId) {
    var f = mgEl(fromId), t = mgEl(toId);
    if (f && t) t.value = f.innerText || f.textContent;
}

function mgFromQuery(id, param) {
    var m = new RegExp('[?&]' + param + '=([^&]*)', 'i').exec(location.search);
    if (m && mgVal(id) == '') mgSet(id, decodeURIComponent(m[1]));
}

function mgScrollTo(anchor) {
    if (anchor && document.getElementById(anchor)) document.getElementById(anchor).scrollIntoView();
}

// Opens a popup and calls done() once it reports that its work is finished (Lookup.aspx sets txtStatus to
// "done", FormMultipleSelection.aspx sets tbToDo to "close"), then closes it.
function mgPopup(url, done) {
    var w = window.open(url, 'mgPopup', 'width=800,height=600,resizable=yes,scrollbars=yes');
    var timer = setInterval(function () {
        var state = '';
        try {
            if (w.closed) { clearInterval(timer); return; }
            var s = w.document.querySelector('[id$="txtStatus"]') || w.document.querySelector('[id$="tbToDo"]');
            state = s ? s.value : '';
        } catch (e) { }
        if (state == 'done' || state == 'close') {
            clearInterval(timer);
            w.close();
            done();
        }
    }, 500);
}

// Lookup through the page's AjaxPro methods PrepareLookup(field[, project]) and GetLookupResult(field):
// the result "id#_#text[#_#...]" (or a single value) goes to hidden field hfId and text element tbId;
// with post the form is posted afterwards so the server takes the result over.
function mgLookup(proxy, field, hfId, tbId, project, post) {
    var opened = function (r) {
        if (r && r.error) { alert(r.error.Message); return; }
        mgPopup('Lookup.aspx', function () {
            proxy.GetLookupResult(field, function (res) {
                if (res.error || !res.value) return;
                var parts = String(res.value).split('#_#');
                if (hfId) mgSet(hfId, parts[0]);
                if (tbId) mgSet(tbId, parts.length > 1 ? parts[1] : parts[0]);
                if (post) document.forms[0].submit();
            });
        });
    };
    if (proxy.PrepareLookup.length > 3) proxy.PrepareLookup(field, project || '', opened);
    else proxy.PrepareLookup(field, opened);
}

// LicenseView: the grids' delete icons call these with the row's key cells (the last is the id to delete).
function deleteModule() {
    if (!confirm(mgVal('hfDeleteModuleQuestion'))) return;
    mgSet('hfIdModule', arguments[arguments.length - 1]);
    document.forms[0].submit();
}

function deleteData() {
    if (!confirm(mgVal('hfDeleteDataQuestion'))) return;
    mgSet('hfIdData', arguments[arguments.length - 1]);
    document.forms[0].submit();
}

// ManageActivations: show the input that fits the chosen search field (SearchEngine.SearchfieldChanged).
function mgSearchField(ddl) {
    if (!ddl) return;
    var show = function (kind) {
        mgEl('tbSearchvalue').style.display = kind == 'txt' || kind == 'lup' ? '' : 'none';
        mgEl('ddlSearchvalue').style.display = kind == 'ddl' ? '' : 'none';
        mgEl('tbCalendarvalue').style.display = kind == 'cal' ? '' : 'none';
        var chk = mgEl('chkSearchvalue');
        (chk.parentNode.tagName == 'SPAN' ? chk.parentNode : chk).style.display = kind == 'chk' ? '' : 'none';
    };
    if (ddl.value == '' || typeof SearchEngine == 'undefined') { show('txt'); return; }
    var type = mgVal('tbSearchType');
    SearchEngine.SearchfieldChanged(ddl.value, type, function (r) {
        var kind = r.error || !r.value ? 'txt' : r.value;
        show(kind);
        if (kind != 'ddl') return;
        SearchEngine.InitDDL4Search(ddl.value, type, function (o) {
            if (o.error || !o.value) return;
            var parts = String(o.value).split('#_#'), list = mgEl('ddlSearchvalue');
            list.options.length = 0;
            parts[0].split(';').forEach(function (item) {
                if (!item) return;
                var tv = item.split('-|-');
                list.options.add(new Option(tv[0], tv.length > 1 ? tv[1] : tv[0]));
            });
            if (parts.length > 1) list.value = parts[1];
        });
    });
}

function mgSearchValue(ddl) {
    SearchEngine.SearchvalueChanged(mgVal('ddlSearchField'), ddl.value, mgVal('tbSearchType'), function () { });
}

function mgPreView(span) {
    var chk = span.tagName == 'INPUT' ? span : span.querySelector('input');
    ManageActivations.EnablePreView(chk.checked, function () { });
}

// ModuleView: a new module id fills name and type (ModuleView.ModuleChanged) and picks the value input.
function mgModuleTypeShow(yn) {
    mgEl('ddlValue').style.display = yn ? '' : 'none';
    mgEl('tbNumberOfLicenses').style.display = yn ? 'none' : '';
    mgSet('hfModuleType', yn ? 'yn' : 'std');
}

function mgModuleTypeInit() {
    mgModuleTypeShow(mgEl('ddlValue').style.display != 'none');
}

function mgModuleChanged(ddl) {
    ModuleView.ModuleChanged(mgVal('hfProjectname'), ddl.value, function (r) {
        if (r.error || !r.value) return;
        var p = String(r.value).split('#_#');
        mgSet('tbModuleName', p[0]);
        mgSet('tbModuleType', p[1]);
        mgModuleTypeShow(p[2] == 'yn');
        mgSet('lblNumberOfLicenses', p[3]);
    });
}

// ManageUser: choose the user's projects in FormMultipleSelection.aspx and assign them (ManageUser.AssignProjects),
// then post so the default project list is filled again.
function mgProjects() {
    ManageUser.PrepareMultipleSelection('projects', function (r) {
        if (r.error) { alert(r.error.Message); return; }
        mgPopup('FormMultipleSelection.aspx', function () {
            ManageUser.GetMultipleSelectionResult('projects', function (res) {
                if (res.error) return;
                ManageUser.AssignProjects(mgVal('hfUserId'), res.value || '', function (a) {
                    if (a.error || a.value == 'error') { alert(mgVal('hfProjectError')); return; }
                    mgSet('hfReloadProjects', 'true');
                    document.forms[0].submit();
                });
            });
        });
    });
}
