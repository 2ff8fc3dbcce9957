// Page script of the "Manage" pages (activations, requests, keys, licence files, customers, users): the
// confirmations, side channels, lookups and the AjaxPro calls of these pages (on top of js/as.js).

function mgVal(id) {
    var e = asField(id);
    return e ? e.value : '';
}

function mgSet(id, value) {
    var e = asField(id);
    if (!e) return;
    if (e.tagName == 'INPUT' || e.tagName == 'SELECT' || e.tagName == 'TEXTAREA') e.value = value; else e.textContent = value;
}

// btnAction with the question the server put into a hidden field.
function mgAction(verb, questionId) {
    return btnAction(verb, questionId ? mgVal(questionId) : null);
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

// Key editor: "Cancel licence check" is stored as -1 in the days box (lpwaseditkey ticks it for -1).
function mgCancelCheckLic() {
    mgSet('tbCheckLicenceDays', asField('chkCancelCheckLic').checked ? '-1' : '0');
}

function mgShow(id, show) {
    document.getElementById(id).style.display = show ? '' : 'none';
    return false;
}

function mgFromQuery(id, param) {
    var m = new RegExp('[?&]' + param + '=([^&]*)', 'i').exec(location.search);
    if (m && mgVal(id) == '') mgSet(id, decodeURIComponent(m[1]));
}

function mgScrollTo(anchor) {
    if (anchor && document.getElementById(anchor)) document.getElementById(anchor).scrollIntoView();
}

// Lookup through the page's AjaxPro methods PrepareLookup(field[, project]) and GetLookupResult(field):
// the result "id#_#text[#_#...]" (or a single value) goes to hidden field hfId and text element tbId;
// with post the form is posted afterwards so the server takes the result over.
function mgLookup(proxy, field, hfId, tbId, project, post) {
    var opened = function (r) {
        if (r && r.error) { alert(r.error.Message); return; }
        asOpenPopup('Lookup.aspx', function () {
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

// ManageActivations: show the input that fits the chosen search field (SearchEngine.SearchfieldChanged).
function mgSearchField(ddl) {
    if (!ddl) return;
    var show = function (kind) {
        asField('tbSearchvalue').style.display = kind == 'txt' || kind == 'lup' ? '' : 'none';
        asField('ddlSearchvalue').style.display = kind == 'ddl' ? '' : 'none';
        asField('tbCalendarvalue').style.display = kind == 'cal' ? '' : 'none';
        var chk = asField('chkSearchvalue');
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
            var parts = String(o.value).split('#_#'), list = asField('ddlSearchvalue');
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
    asField('ddlValue').style.display = yn ? '' : 'none';
    asField('tbNumberOfLicenses').style.display = yn ? 'none' : '';
    mgSet('hfModuleType', yn ? 'yn' : 'std');
}

function mgModuleTypeInit() {
    mgModuleTypeShow(asField('ddlValue').style.display != 'none');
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
        asOpenPopup('FormMultipleSelection.aspx', function () {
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
