/*
 * Builds a localized navigation tree of tabs, groups and items for one language and one user. The
 * ASMenu constructor creates every node in a fixed sequence, takes each title and description from
 * LanguageCollection by numeric text id, and gives each node a string id from a per-instance
 * counter. ASConfiguration flags decide which optional items are created and which arrays they go
 * into. The three holder classes only store public fields. Their groups and items arrays are
 * assigned after construction, so a node has a null array until the menu code fills it.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using MelriRa;
using MKLanguageCollection;

public class ASMenu
{
	/// <summary>
	/// Counter behind nextId. It starts at the int default of 0 for every new ASMenu, so ids are
	/// unique within one menu but repeat across instances.
	/// </summary>
	private int id;
	/// <summary>
	/// The five top-level tabs. This is assigned only as the last step of the constructor.
	/// </summary>
	public ASMenuTab[] tabs;

	/// <summary>
	/// Node ids follow the order of the nextId calls, not the display order. Here startTab gets
	/// ASMenu_0, reportsTab ASMenu_1 and licVerGroup ASMenu_2. Inserting or moving a constructor
	/// call shifts the id of every node built after it. The language argument is only passed to
	/// getTextForID, and user is only read for the user-settings URL, so a null user throws there.
	/// </summary>
	public ASMenu(string language, LPWASUser user)
	{
		// The start tab is the only tab with its own URL. Its groups array is never assigned and
		// stays null, while the other tabs get an empty URL and a groups array.
		ASMenuTab startTab = new ASMenuTab(nextId(),
			LanguageCollection.getTextForID(language, 615), "Start.aspx",
			"pagecontent/img/newlayout/submenu_group_icons/media_play_green.png");
		ASMenuTab reportsTab = new ASMenuTab(nextId(),
			LanguageCollection.getTextForID(language, 33), "",
			"pagecontent/img/newlayout/submenu_group_icons/reports.png");
		// Groups carry only an id and an icon, with no title text.
		ASMenuItemGroup licVerGroup = new ASMenuItemGroup(nextId(),
			"pagecontent/img/newlayout/submenu_group_icons/certificate.png");
		// The five-argument constructor makes the item visible. Report items all point to
		// Report.aspx and differ only in the openreport query value.
		ASMenuItem repReq = new ASMenuItem(nextId(),
			LanguageCollection.getTextForID(language, 116),
			LanguageCollection.getTextForID(language, 129),
			"Report.aspx?openreport=requests", "");
		ASMenuItem repLicVer = new ASMenuItem(nextId(),
			LanguageCollection.getTextForID(language, 217),
			LanguageCollection.getTextForID(language, 218),
			"Report.aspx?openreport=licverchecks", "");
		licVerGroup.items = new ASMenuItem[] { repReq, repLicVer };

		ASMenuItemGroup addressListGroup = new ASMenuItemGroup(nextId(),
			"pagecontent/img/newlayout/submenu_group_icons/keylist.png");
		ASMenuItem repAddr = new ASMenuItem(nextId(),
			LanguageCollection.getTextForID(language, 214),
			LanguageCollection.getTextForID(language, 215),
			"Report.aspx?openreport=addresslist", "");
		ASMenuItem repUnlCount = new ASMenuItem(nextId(),
			LanguageCollection.getTextForID(language, 76),
			LanguageCollection.getTextForID(language, 293),
			"Report.aspx?openreport=activation", "");
		addressListGroup.items = new ASMenuItem[] { repAddr, repUnlCount };

		ASMenuItemGroup errorGroup = new ASMenuItemGroup(nextId(),
			"pagecontent/img/newlayout/submenu_group_icons/warning.png");
		ASMenuItem repErrReq = new ASMenuItem(nextId(),
			LanguageCollection.getTextForID(language, 292),
			LanguageCollection.getTextForID(language, 182),
			"Report.aspx?openreport=errrequests", "");
		ASMenuItem repErrLgnKeys = new ASMenuItem(nextId(),
			LanguageCollection.getTextForID(language, 180),
			LanguageCollection.getTextForID(language, 294),
			"Report.aspx?openreport=erractivations", "");
		errorGroup.items = new ASMenuItem[] { repErrReq, repErrLgnKeys };

		ASMenuItemGroup successfulGroup = new ASMenuItemGroup(nextId(),
			"pagecontent/img/newlayout/submenu_group_icons/success.png");
		ASMenuItem repSuccReq = new ASMenuItem(nextId(),
			LanguageCollection.getTextForID(language, 137),
			LanguageCollection.getTextForID(language, 181),
			"Report.aspx?openreport=succrequests", "");
		ASMenuItem repSuccLgnKeys = new ASMenuItem(nextId(),
			LanguageCollection.getTextForID(language, 179),
			LanguageCollection.getTextForID(language, 295),
			"Report.aspx?openreport=succactivations", "");
		successfulGroup.items = new ASMenuItem[] { repSuccReq, repSuccLgnKeys };

		ASMenuItemGroup multipleUnlGroup = new ASMenuItemGroup(nextId(),
			"pagecontent/img/newlayout/submenu_group_icons/multiple.png");
		ASMenuItem repRedeLgnKey = new ASMenuItem(nextId(),
			LanguageCollection.getTextForID(language, 288),
			LanguageCollection.getTextForID(language, 289),
			"Report.aspx?openreport=reusedactivations", "");
		ASMenuItem repAddLgnKeysUsed = new ASMenuItem(nextId(),
			LanguageCollection.getTextForID(language, 286),
			LanguageCollection.getTextForID(language, 287),
			"Report.aspx?openreport=reactivations", "");
		multipleUnlGroup.items = new ASMenuItem[] { repRedeLgnKey, repAddLgnKeysUsed };

		ASMenuItemGroup licInfoGroup = new ASMenuItemGroup(nextId(),
			"pagecontent/img/newlayout/submenu_group_icons/license.png");
		ASMenuItem repLockedLicences = new ASMenuItem(nextId(),
			LanguageCollection.getTextForID(language, 128),
			LanguageCollection.getTextForID(language, 130),
			"Report.aspx?openreport=lockedlicences", "");

		// The licence-files item and its nextId call exist only outside MME mode. As a result,
		// every id handed out after this point differs by one between the two configurations.
		if (ASConfiguration.IsMME)
			licInfoGroup.items = new ASMenuItem[] { repLockedLicences };
		else {
			ASMenuItem repLicenseFiles = new ASMenuItem(nextId(),
				LanguageCollection.getTextForID(language, 399),
				LanguageCollection.getTextForID(language, 373),
				"Report.aspx?openreport=licensefiles", "");
			licInfoGroup.items = new ASMenuItem[] { repLockedLicences, repLicenseFiles };
		}

		// Display order comes from this array, not from construction order. licInfoGroup was built
		// last but is shown third.
		reportsTab.groups = new ASMenuItemGroup[] { licVerGroup, addressListGroup, licInfoGroup,
			multipleUnlGroup, successfulGroup, errorGroup };


		ASMenuTab manageTab = new ASMenuTab(nextId(),
			LanguageCollection.getTextForID(language, 26), "",
			"pagecontent/img/newlayout/submenu_group_icons/manage.png");
		// An empty icon string is passed here, not null.
		ASMenuItemGroup manUnlockingGroup = new ASMenuItemGroup(nextId(), "");
		ASMenuItem manUnlRequest = new ASMenuItem(nextId(),
			LanguageCollection.getTextForID(language, 116), "",
			"ManageActivations.aspx?showgrid=requests",
			"pagecontent/img/newlayout/submenu_group_icons/newicon_increquest.png");
		// Items built with visible false are still put into the items array. Only the flag
		// separates them from listed entries.
		ASMenuItem editActRequest = new ASMenuItem(nextId(),
			LanguageCollection.getTextForID(language, 122), "",
			"EditActivationRequest.aspx", "", false);
		ASMenuItem manUnlKeys = new ASMenuItem(nextId(),
			LanguageCollection.getTextForID(language, 76), "",
			"ManageActivations.aspx?showgrid=activations",
			"pagecontent/img/newlayout/submenu_group_icons/newicon_keylist.png");
		ASMenuItem editKey = new ASMenuItem(nextId(),
			LanguageCollection.getTextForID(language, 123), "",
			"EditKey.aspx", "", false);
		// items for licence file management
		if (ASConfiguration.IsMME)
			manUnlockingGroup.items = new ASMenuItem[] { manUnlRequest, editActRequest, manUnlKeys, editKey };
		else {
			// Built only outside MME mode, so later ids again depend on the configuration.
			ASMenuItem manLicenceFiles = new ASMenuItem(nextId(),
				LanguageCollection.getTextForID(language, 399), "",
				"ManageActivations.aspx?showgrid=licencefiles",
				"pagecontent/img/newlayout/submenu_group_icons/newicon_licencefiles.png");
			ASMenuItem viewLicFile = new ASMenuItem(nextId(),
				LanguageCollection.getTextForID(language, 490), "",
				"LicenseView.aspx", "", false);
			manUnlockingGroup.items = new ASMenuItem[] { manUnlRequest, editActRequest, manUnlKeys, editKey,
				manLicenceFiles, viewLicFile };
		}



		ASMenuItemGroup manCustomersGroup = new ASMenuItemGroup(nextId(),
			"pagecontent/img/newlayout/submenu_group_icons/group_c4.png");

		// Customers and resellers share ManageCustomers.aspx and differ only by the Mode value, 1
		// or 2.
		ASMenuItem manCustomers = new ASMenuItem(nextId(),
			LanguageCollection.getTextForID(language, 401),
			LanguageCollection.getTextForID(language, 404),
			"ManageCustomers.aspx?Mode=1",
			"pagecontent/img/newlayout/submenu_group_icons/newicon_addressbook.png");
		ASMenuItem manReseller = new ASMenuItem(nextId(),
			LanguageCollection.getTextForID(language, 523),
			LanguageCollection.getTextForID(language, 524),
			"ManageCustomers.aspx?Mode=2",
			"pagecontent/img/newlayout/submenu_group_icons/newicon_reseller.png");
		// Hidden like the other single-record pages, but unlike them it still carries an icon.
		ASMenuItem manCustomer = new ASMenuItem(nextId(),
			LanguageCollection.getTextForID(language, 409), "",
			"ManageCustomer.aspx",
			"pagecontent/img/newlayout/submenu_group_icons/newicon_addressbook.png", false);
		ASMenuItem manUsers = new ASMenuItem(nextId(),
			LanguageCollection.getTextForID(language, 221),
			LanguageCollection.getTextForID(language, 267),
			"ManageUsers.aspx",
			"pagecontent/img/newlayout/submenu_group_icons/newicon_manageuser.png");
		ASMenuItem manUser = new ASMenuItem(nextId(),
			LanguageCollection.getTextForID(language, 272), "",
			"ManageUser.aspx",
			"pagecontent/img/newlayout/submenu_group_icons/newicon_manageuser.png", false);
		// Array order mixes listed and hidden items. Consumers must filter on visible rather than
		// on position.
		manCustomersGroup.items = new ASMenuItem[] { manCustomers, manReseller, manCustomer, manUsers, manUser };

		manageTab.groups = new ASMenuItemGroup[] { manUnlockingGroup, manCustomersGroup };




		// A tab title with text id 616, holding two groups.
		ASMenuTab createTab = new ASMenuTab(nextId(),
			LanguageCollection.getTextForID(language, 616), "",
			"pagecontent/img/newlayout/submenu_group_icons/keyicon.png");
		ASMenuItemGroup createUnlGroup = new ASMenuItemGroup(nextId(), "");
		ASMenuItem createKey = new ASMenuItem(nextId(),
			LanguageCollection.getTextForID(language, 320),
			LanguageCollection.getTextForID(language, 321),
			"CreateSerialnumber.aspx",
			"pagecontent/img/newlayout/submenu_group_icons/newicon_createkey.png");
		ASMenuItem createAddKeys = new ASMenuItem(nextId(),
			LanguageCollection.getTextForID(language, 322),
			LanguageCollection.getTextForID(language, 323),
			"CreateAdditionalKey.aspx",
			"pagecontent/img/newlayout/submenu_group_icons/newicon_createdblkey.png");
		createUnlGroup.items = new ASMenuItem[] { createKey, createAddKeys };

		// The create tab's second group is the only one here with a coloured group icon.
		ASMenuItemGroup addUnlGroup = new ASMenuItemGroup(nextId(),
			"pagecontent/img/newlayout/submenu_group_icons/group_c2.png");
		ASMenuItem addSingleKey = new ASMenuItem(nextId(),
			LanguageCollection.getTextForID(language, 276),
			LanguageCollection.getTextForID(language, 277),
			"AddKey.aspx",
			"pagecontent/img/newlayout/submenu_group_icons/newicon_createsinglekey.png");
		ASMenuItem createRequest = new ASMenuItem(nextId(),
			LanguageCollection.getTextForID(language, 257),
			LanguageCollection.getTextForID(language, 269),
			"AddActivationRequest.aspx",
			"pagecontent/img/newlayout/submenu_group_icons/newicon_unlock.png");
		ASMenuItem tamperDetection = new ASMenuItem(nextId(),
			LanguageCollection.getTextForID(language, 586),
			LanguageCollection.getTextForID(language, 587),
			"TamperDetection.aspx",
			"pagecontent/img/newlayout/submenu_group_icons/newicon_time-turnaround.png");
		addUnlGroup.items = new ASMenuItem[] { addSingleKey, createRequest, tamperDetection };
		createTab.groups = new ASMenuItemGroup[] {createUnlGroup, addUnlGroup };




		ASMenuTab toolsTab = new ASMenuTab(nextId(),
			LanguageCollection.getTextForID(language, 28), "",
			"pagecontent/img/newlayout/submenu_group_icons/tools.png");
		ASMenuItemGroup toolsGroup = new ASMenuItemGroup(nextId(),
			"pagecontent/img/newlayout/submenu_group_icons/group_c1.png");
		// This stays null unless IsHosting is set, and then it takes a nextId. The array choice
		// below reads the same flag again so that this item is only added when it was created.
		ASMenuItem toolsBackup = null;
		if (ASConfiguration.IsHosting)
			toolsBackup = new ASMenuItem(nextId(),
				LanguageCollection.getTextForID(language, 314),
				LanguageCollection.getTextForID(language, 315),
				"Tools.aspx?action=backup",
				"pagecontent/img/newlayout/submenu_group_icons/newicon_download.png");
		ASMenuItem toolsLogFile = new ASMenuItem(nextId(),
			LanguageCollection.getTextForID(language, 302),
			LanguageCollection.getTextForID(language, 304),
			"Tools.aspx?action=logfile",
			"pagecontent/img/newlayout/submenu_group_icons/newicon_download2.png");
		// Text id 9 is the title and 266 the description, following the same (title, description)
		// argument order as every other item.
		ASMenuItem toolsImport = new ASMenuItem(nextId(),
			LanguageCollection.getTextForID(language, 9),
			LanguageCollection.getTextForID(language, 266),
			"Import.aspx",
			"pagecontent/img/newlayout/submenu_group_icons/newicon_upload.png");
		ASMenuItem toolsRestart = new ASMenuItem(nextId(),
			LanguageCollection.getTextForID(language, 298),
			LanguageCollection.getTextForID(language, 637),
			"RestartService.aspx",
			"pagecontent/img/newlayout/submenu_group_icons/newicon_restart.png");
		// Listed last in both variants of the tools array.
		ASMenuItem shopArtMenu = new ASMenuItem(nextId(),
			LanguageCollection.getTextForID(language, 649),
			LanguageCollection.getTextForID(language, 650),
			"ShopArticle.aspx",
			"pagecontent/img/newlayout/submenu_group_icons/buy_48.png");
		// The hosting variant has five items and the other has four. The non-hosting array leaves
		// out the null toolsBackup.
		if (ASConfiguration.IsHosting)
			toolsGroup.items = new ASMenuItem[] { toolsBackup, toolsLogFile, toolsImport, toolsRestart, shopArtMenu };
		else
			toolsGroup.items = new ASMenuItem[] { toolsLogFile, toolsImport, toolsRestart, shopArtMenu };

		// Holds seven or eight settings items, depending on the check below.
		ASMenuItemGroup toolsSettingsGroup = new ASMenuItemGroup(nextId(),
			"pagecontent/img/newlayout/submenu_group_icons/group_c3.png");

		ASMenuItem toolsCompanyInfo = new ASMenuItem(nextId(),
			LanguageCollection.getTextForID(language, 417),
			LanguageCollection.getTextForID(language, 418),
			"CompanyInformationView.aspx",
			"pagecontent/img/newlayout/submenu_group_icons/newicon_information.png");
		ASMenuItem toolsEmail = new ASMenuItem(nextId(),
			LanguageCollection.getTextForID(language, 349),
			LanguageCollection.getTextForID(language, 350),
			"EmailSettings.aspx",
			"pagecontent/img/newlayout/submenu_group_icons/newicon_mail.png");
		ASMenuItem toolsSecurity = new ASMenuItem(nextId(),
			LanguageCollection.getTextForID(language, 390),
			LanguageCollection.getTextForID(language, 394),
			"SecuritySettings.aspx",
			"pagecontent/img/newlayout/submenu_group_icons/newicon_securityshield.png");
		// The user's idUser field is appended to the URL as text, so this entry opens settings for
		// the current user only. It is the one place the user argument is read.
		ASMenuItem toolsUserSettings = new ASMenuItem(nextId(),
			LanguageCollection.getTextForID(language, 82),
			LanguageCollection.getTextForID(language, 265), "UserSettings.aspx?idUser=" + user.getFieldByName("idUser").AsString, "pagecontent/img/newlayout/submenu_group_icons/newicon_people.png");
		// Change-password and display-field editing are hidden items with no icon.
		ASMenuItem toolsChPassw = new ASMenuItem(nextId(),
			LanguageCollection.getTextForID(language, 22),
			LanguageCollection.getTextForID(language, 636),
			"ChangePassword.aspx", "", false);
		ASMenuItem toolsDiFiEd = new ASMenuItem(nextId(),
			LanguageCollection.getTextForID(language, 84),
			LanguageCollection.getTextForID(language, 148),
			"DisplayFields.aspx", "", false);
		ASMenuItem toolsProjConf = new ASMenuItem(nextId(),
			LanguageCollection.getTextForID(language, 544),
			LanguageCollection.getTextForID(language, 545),
			"ProjectConfig.aspx",
			"pagecontent/img/newlayout/submenu_group_icons/newicon_tool.png");
		// The configurator item needs all three conditions at once: hosting mode, a non-empty
		// configurator URL, and no basic licence. If any one fails, the seven-item list is used.
		if (ASConfiguration.IsHosting && !String.IsNullOrEmpty(ASConfiguration.EmailConfiguratorURL) && !ASConfiguration.BasicLicense)
		{
			// Its URL is the configured value taken as is, not a page of this application. Its
			// nextId is taken only in this branch.
			ASMenuItem toolsEmailConfigurator = new ASMenuItem(nextId(),
			LanguageCollection.getTextForID(language, 384),
			LanguageCollection.getTextForID(language, 385),
			ASConfiguration.EmailConfiguratorURL,
			"pagecontent/img/newlayout/submenu_group_icons/email_conf_download.png");

			toolsSettingsGroup.items = new ASMenuItem[] { toolsCompanyInfo, toolsEmail,	toolsSecurity,
				toolsUserSettings, toolsChPassw, toolsDiFiEd, toolsProjConf, toolsEmailConfigurator };
		}
		else
			toolsSettingsGroup.items = new ASMenuItem[] { toolsCompanyInfo, toolsEmail,	toolsSecurity,
				toolsUserSettings, toolsChPassw, toolsDiFiEd, toolsProjConf };


		// The tools tab shows its general group before its settings group.
		toolsTab.groups = new ASMenuItemGroup[] {toolsGroup, toolsSettingsGroup };

		// The tabs appear in this fixed order: start, reports, manage, create, tools.
		tabs = new ASMenuTab[] { startTab, reportsTab, manageTab, createTab, toolsTab };
	}

	/// <summary>
	/// Post-increment returns the current counter and then advances it. The first call gives
	/// ASMenu_0 and the next gives ASMenu_1.
	/// </summary>
	private string nextId()
	{
		return "ASMenu_" + id++;
	}

}
/// <summary>
/// A top-level menu entry. Groups are not a constructor argument and must be assigned afterwards,
/// or left null as for the start tab.
/// </summary>
public class ASMenuTab
{
	public string id;
	public string title;
	public string url;
	public string icon;
    public ASMenuItemGroup[] groups;

	public ASMenuTab(string id, string title, string url, string icon)
	{
		this.id = id;
		this.title = title;
		this.url = url;
		this.icon = icon;
	}
}
/// <summary>
/// Groups one set of items under an icon. Its items array is null until assigned.
/// </summary>
public  class ASMenuItemGroup
{
	public string id;
	public string icon;
    public ASMenuItem[] items;

	public ASMenuItemGroup(string id, string icon)
	{
		this.id = id;
		this.icon = icon;
	}
}
/// <summary>
/// A single menu link with a title, a description, a URL, an icon and a visibility flag.
/// </summary>
public  class ASMenuItem
{
	public string id;
	public string title;
	public string description;
	public string url;
	public string icon;
	/// <summary>
	/// True for items built with the five-argument constructor. False marks an entry that is kept
	/// in the tree but not meant to be listed.
	/// </summary>
	public bool visible;

	/// <summary>
	/// Defaults visible to true by passing it to Init.
	/// </summary>
	public ASMenuItem(string id, string title, string description, string url, string icon)
	{
		Init(id, title, description, url, icon, true);
	}

	public ASMenuItem(string id, string title, string description, string url, string icon, bool visible)
	{
		Init(id, title, description, url, icon, visible);
	}

	/// <summary>
	/// Shared by both constructors, so every field is set in one place whichever overload is used.
	/// </summary>
	private void Init(string id, string title, string description, string url, string icon, bool visible)
	{
		this.id = id;
		this.title = title;
		this.description = description;
		this.url = url;
		this.icon = icon;
		this.visible = visible;
	}
}
