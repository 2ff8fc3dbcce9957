// Client script of the Create pages (CreateSerialnumber, CreateAdditionalKey, AddKey, AddActivationRequest):
// their AjaxPro methods (DetermineModules, ModuleChange, InstCodeTypeChange, PrepareLookup, GetLookupResult,
// GetCustomerAndResellerAndNotice) and the generate buttons.

// Fills a select with the items of an Ajax reply, "text-|-value" joined by ";" (DraleLiaFrontend.DetermineModules).
function crFillList(id, items) {
    var ddl = asField(id);
    if (!ddl) return { options: [] };
    ddl.options.length = 0;
    var list = items ? items.split(";") : [];
    for (var i = 0; i < list.length; i++) {
        var p = list[i].split("-|-");
        ddl.options[ddl.options.length] = new Option(p[0], p.length > 1 ? p[1] : p[0]);
    }
    return ddl;
}

function crShow(id, show) {
    var e = asField(id);
    if (!e) return;
    e.style.display = show ? "" : "none";
    // a row the server hid with the class "invisible"
    if (show && e.className == "invisible") e.className = "visible";
}

// The lookup popup (Lookup.aspx) for a customer, reseller or key: the page prepares it in the session,
// the popup lists the entries; the chosen one comes back as "Result#_#Display[#_#Notice]".
function crLookup(page, field, hidden, text, done) {
    var args = Array.prototype.slice.call(arguments, 5);
    args.unshift(field);
    args.push(function () {
        asOpenPopup("Lookup.aspx", function () {
            page.GetLookupResult(field, function (r) {
                if (!r.value) return;
                var p = r.value.split("#_#");
                if (hidden) asField(hidden).value = p[0];
                asField(text).value = p.length > 1 ? p[1] : "";
                if (done) done(p);
            });
        });
    });
    page.PrepareLookup.apply(null, args);
}

function crClear(hidden, text) {
    asField(hidden).value = "";
    asField(text).value = "";
}

// Generate buttons: "please wait" while the key generator runs.
function crGenerate(verb) {
    crShow("lblGenerating", true);
    return btnAction(verb);
}

// CreateSerialnumber: a project change asks DetermineModules for the modules and the project's defaults:
// modules # amount segment (2 fields) # additional-days label # max tries # activation state # serial type #
// licence info # expires after # max version # reseller id # reseller name.
function csProjectChanged() {
    CreateSerialnumber.DetermineModules(asField("ddlProjects").value, function (r) {
        if (!r.value) return;
        var f = r.value.split("#");
        var ddl = crFillList("ddlModules", f[0]);
        crShow("divModule", ddl.options.length != 1);
        csAmount(f[1], f[2]);
        asField("lblAdditionalDays").innerHTML = f[3];
        asField("tbMaxTries").value = f[4];
        crShow("divExpiration", parseInt(f[5], 10) >= 10);
        var special = f[6] != "0";
        if (special) {
            crShow("divModule", false);
            crShow("divExpiration", false);
            crShow("divAmount", false);
            asField("tbLicenceInfo").value = f[7];
            asField("tbExpiresAfterDays").value = f[8];
            asField("tbMaxVersion").value = f[9];
        }
        crShow("divAdditionalDays", !special);
        crShow("divLicenceInfo", special);
        crShow("divExpiresAfterDays", special);
        crShow("divMaxVersion", special);
        if (f[10]) {
            asField("hfResellerResult").value = f[10];
            asField("tbReseller").value = f[11];
        }
    });
}

// CreateSerialnumber: a module change: amount segment (2 fields) # additional-days label # activation state.
function csModuleChanged() {
    CreateSerialnumber.ModuleChange(asField("ddlProjects").value, asField("ddlModules").value, function (r) {
        if (!r.value) return;
        var f = r.value.split("#");
        csAmount(f[0], f[1]);
        asField("lblAdditionalDays").innerHTML = f[2];
        crShow("divExpiration", parseInt(f[3], 10) >= 10);
    });
}

function csAmount(kind, label) {
    crShow("divAmount", kind != "none");
    asField("lblAmount").innerHTML = kind == "none" ? "" : label;
}

// CreateAdditionalKey: DetermineModules answers modules -~- instcode types # amount kind ("", "YN", "none") #
// amount label # allowed key occurrences; ModuleChange the amount kind # label.
function akProjectChanged() {
    CreateAdditionalKey.DetermineModules(asField("ddlProjects").value, function (r) {
        if (!r.value) return;
        var f = r.value.split("#");
        var lists = f[0].split("-~-");
        var ddl = crFillList("ddlModules", lists[0]);
        crShow("divModuleId", ddl.options.length != 1);
        crFillList("ddlInstCodeType", lists[1]);
        akInstCodeTypeChanged();
        akAmount(f[1], f[2]);
        asField("tbMaxTries").value = f[3];
    });
}

function akModuleChanged() {
    CreateAdditionalKey.ModuleChange(asField("ddlProjects").value, asField("ddlModules").value, function (r) {
        if (r.value == null) return;
        var f = r.value.split("#");
        akAmount(f[0], f[1]);
    });
}

// The installation code is needed for every type but 0 (none).
function akInstCodeTypeChanged() {
    var ddl = asField("ddlInstCodeType");
    CreateAdditionalKey.InstCodeTypeChange(ddl.selectedIndex, function (r) {
        var tb = asField("tbInstCode");
        tb.disabled = r.value == "0" || r.value == "";
        if (tb.disabled) tb.value = "";
    });
}

function akAmount(kind, label) {
    if (kind == "none") {
        crShow("divAdditionalLicences", false);
        crShow("divYesNo", false);
    } else if (kind == "YN") {
        crShow("divAdditionalLicences", false);
        crShow("divYesNo", true);
        asField("lblYesNo").innerHTML = label;
    } else if (label) {
        crShow("divAdditionalLicences", true);
        crShow("divYesNo", false);
        asField("lblAdditionalLicences").innerHTML = label;
    }
}

// CreateAdditionalKey: a template of that name is overwritten only when the user agrees.
function akSaveTemplate() {
    var name = asField("tbTemplateName").value;
    var ddl = asField("ddlKeyDefinitions");
    for (var i = 0; i < ddl.options.length; i++)
        if (ddl.options[i].value == name)
            return btnAction("saveTemplate", asField("hfOverwriteTemplate").value.replace("(1)", name));
    return btnAction("saveTemplate");
}

// AddKey: the modules of the project, for a module activation (MA) with the first one selected.
function adProjectChanged() {
    AddKey.DetermineModules(asField("ddlProjects").value, asField("ddlActivation").value, function (r) {
        if (r.value == null) return;
        var ddl = crFillList("ddlModules", r.value);
        crShow("divModule", ddl.options.length != 1);
    });
}

function adModuleChanged() {
    AddKey.ModuleChange(asField("ddlModules").value, function () { });
}

// AddActivationRequest: a key chosen in the lookup brings its customer, reseller and notice along
// ("C#_#id#_#name#+#R#_#id#_#name#+#N#_#notice").
function arKeyLookup() {
    crLookup(AddActivationRequest, "key", null, "tbEntrykey", function (p) {
        AddActivationRequest.GetCustomerAndResellerAndNotice(p[0], function (r) {
            if (!r.value) return;
            var parts = r.value.split("#+#");
            for (var i = 0; i < parts.length; i++) {
                var v = parts[i].split("#_#");
                if (v[0] == "C") { asField("hfCustomerResult").value = v[1]; asField("tbCustomer").value = v[2]; }
                else if (v[0] == "R") { asField("hfResellerResult").value = v[1]; asField("tbReseller").value = v[2]; }
                else if (v[0] == "N") { asField("tbNotice").value = v[1]; }
            }
        });
    }, "", asField("ddlProjects").value);
}

// AddActivationRequest: after return code 3010 (tries exhausted) the page asks whether to raise the
// maximum tries and send the request again.
function arRaiseMaxTries() {
    if (asField("hfRaiseMaxTries").value != "true") return;
    if (confirm(asField("hfRaiseMaxTriesConfirm").value)) {
        asField("hfRaiseMaxTriesConfirmResult").value = "create";
        document.forms[0].submit();
    }
}
