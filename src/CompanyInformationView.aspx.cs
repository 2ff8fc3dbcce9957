/*
 * Runs an admin page that shows and edits the single company record, its logo, the hosting fields
 * and the license state of each platform, and applies license keys. On the first request Page_Load
 * reads the company table through the session's SJDBProperty, keeps the resulting
 * CompanyInformation in the session and fills labels, form, combos and license panels. On a
 * postback it restores that object from the session and dispatches the master page's button action
 * to Save or Cancel. Upload and DeleteImage change only the Logo field, call Save(true) and then
 * redirect to this page so it is rebuilt from the database. ApplyKey hands a key to a worker, and
 * the license panels are reloaded afterwards.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using log4net;
using System.Reflection;


using System.IO;
using AjaxControlToolkit;


using PelteLin.NET;

using MelriRa;

public partial class CompanyInformationView : ActivationServerPage, System.Web.SessionState.IRequiresSessionState
{
	/// <summary>
	/// One logger per type, named after the declaring class and shared by all page instances.
	/// </summary>
	private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

	/// <summary>
	/// Front-end object taken from the session in Page_Load; it supplies the language, the
	/// logged-in user and the date helpers, so every other method needs Page_Load to have run
	/// first.
	/// </summary>
	private DraleLiaFrontend lpwebfrontend;
	/// <summary>
	/// Connection object cached in Session["dbp"] and reused across requests; each use opens it and
	/// closes it again in a finally block.
	/// </summary>
	private SJDBProperty dbp;

	/// <summary>
	/// Company record being edited. It is loaded on the first request, kept in
	/// Session["CompanyInformation"] and restored on postbacks, so edits made by Upload or Save act
	/// on the same object. It stays null when loading failed.
	/// </summary>
	private CompanyInformation compInfo;

	#region Control Events

	/// <summary>
	/// Sets every static caption from the language table for the current language. Page_Load calls
	/// it only on the first request.
	/// </summary>
	private void FillLabels()
	{
		log.Debug("CompInfo.FillLabels called");

		lblHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 28);		// 28 = Company Information
		lblSubHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 417);	// 417 = General
		lblSave.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 72);			// 72 = Save
		lblCancel.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 34);		// 34 = Cancel

		lblInformation.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 419);	// 419 = Please enter the information for your company.

		lblCompanyName.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 192);	// 192 = Company name
		lblLogo.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 415);		// 415 = Logo
		lblHostingPackage.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 416);	// 416 = Hosting package
		lblHostingID.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 520);	// 520 = Company ID
		lblHostingValidFrom.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 521); // 521 = Valid from
		lblHostingValidTo.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 522); // 522 = Valid to
		lblTimezone.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 620); // 620 = Timezone

		lblSubHeaderWin.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 621); // 621 = Assessment Server Windows license
		lblSubHeaderMac.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 622); // 622 = Assessment Server Macintosh license
		lblActivationStateWin.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 623); // 623 = Activation State
		lblActivationStateMac.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 623); // 623 = Activation State
		lblExpiresWin.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 624); // 624 = Expires
		lblExpiresMac.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 624); // 624 = Expires

		lblSubHeaderApplyKey.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 625); //625 = Apply key
		lblApplyKey.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 556); //556 = Key
		imgbtnApplyKey.ToolTip = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 626); //626 = Click to apply the Key

		lblBasicHosting.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 665); // 665 = Basic Hosting Version
		// The basic-hosting caption is shown only when the configuration reports a basic license.
		lblBasicHosting.Visible = MelriRa.ASConfiguration.BasicLicense;

		imgHostingInfo.AlternateText = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 682); // 682 = Click to get help about hosting.
		// The link's tooltip reuses the image's alternate text, so both show the same help text.
		hlHostingInfo.ToolTip = imgHostingInfo.AlternateText;
		// The help target depends on the configuration's IsMME flag.
		if(MelriRa.ASConfiguration.IsMME)
			hlHostingInfo.NavigateUrl = @"http://help.example/onlinehelp/lpmme/was/admin/4.0/help2000/index.html?term-web_service_request.htm";
		else
			hlHostingInfo.NavigateUrl = @"http://help.example/onlinehelp/lp/was/admin/4.0/help2000/index.html?term-web_service_request.htm";
	}

	/// <summary>
	/// Copies compInfo into the controls, so it needs a non-null compInfo; Page_Load checks that
	/// before calling it.
	/// </summary>
	private void FillForm()
	{
		tbCompanyName.Text = compInfo.getFieldByName("CompanyName").AsString;

		// With no stored logo the upload area is shown. Otherwise the image is shown from
		// pagecontent/img, the folder Upload saves into.
		if (String.IsNullOrEmpty(compInfo.getFieldByName("Logo").AsString))
		{
			divUplLogo.Visible = true;
			divImgLogo.Visible = false;
		}
		else
		{
			divUplLogo.Visible = false;
			divImgLogo.Visible = true;
			imgCompanyLogo.ImageUrl = @"pagecontent/img/" + compInfo.getFieldByName("Logo").AsString;
		}

		// fill timezone list
		try
		{ 
			// The list holds the operating system's time zones. Each item's value is the zone Id,
			// which Save writes to the Timezone field, and its text is the display name.
			ddlTimezone.DataSource = TimeZoneInfo.GetSystemTimeZones();
			ddlTimezone.DataValueField = "Id";
			ddlTimezone.DataTextField = "DisplayName";

			ddlTimezone.DataBind();
		}
		catch (Exception ex)
		{
			log.Error("Error while filling timezone list:", ex);
		}
		
		// A separate try lets a failed selection be logged without stopping the rest of the form.
		// DropDownList.SelectedValue throws when the stored Id is not in the list.
		try
		{
			// select timezone
			if (!string.IsNullOrEmpty(compInfo.getFieldByName("Timezone").AsString))
				ddlTimezone.SelectedValue = compInfo.getFieldByName("Timezone").AsString;
			else  		// if not set, then select the local timezone
				ddlTimezone.SelectedValue = TimeZoneInfo.Local.Id;
		}
		catch(Exception ex)
		{
			log.Error("Error while setting the selected timezone:", ex);
		}

		// The hosting section is visible only in hosting mode.
		divHosting.Visible = MelriRa.ASConfiguration.IsHosting;
		// Turns the user's date format into a .NET pattern, where lowercase m means minutes and
		// uppercase M means month. For example, "DD.mm.YYYY" becomes "dd.MM.yyyy".
		ceHostingValidFrom.Format = lpwebfrontend.userloggedin.getFieldByName("DateFormat").AsString.Replace('D', 'd').Replace('Y', 'y').Replace('m', 'M');
		ceHostingValidTo.Format = ceHostingValidFrom.Format;
		// This comparison ignores case. FillCombos and Save compare the user name with
		// "supervisor" exactly.
		if (lpwebfrontend.userloggedin.getFieldByName("Username").AsString.ToLower().Equals("supervisor"))
		{
			// The supervisor gets editable text boxes. Other users see the same three values in
			// read-only labels.
			tbHostingID.Visible = true;
			tbHostingValidFrom.Visible = true;
			tbHostingValidTo.Visible = true;
			lblHostingIDTxt.Visible = false;
			lblHostingValidFromTxt.Visible = false;
			lblHostingValidToTxt.Visible = false;

			tbHostingID.Text = compInfo.getFieldByName("HostingID").AsString;
			// Stored date strings are converted to display form by the front end's date helper.
			tbHostingValidFrom.Text = lpwebfrontend.DataManipulation.Date.DB2DisplayValue(compInfo.getFieldByName("HostingValidFrom").AsString, "");
			tbHostingValidTo.Text = lpwebfrontend.DataManipulation.Date.DB2DisplayValue(compInfo.getFieldByName("HostingValidTo").AsString, "");
		}
		else
		{
			tbHostingID.Visible = false;
			tbHostingValidFrom.Visible = false;
			tbHostingValidTo.Visible = false;
			lblHostingIDTxt.Visible = true;
			lblHostingValidFromTxt.Visible = true;
			lblHostingValidToTxt.Visible = true;

			lblHostingIDTxt.Text = compInfo.getFieldByName("HostingID").AsString;
			lblHostingValidFromTxt.Text = lpwebfrontend.DataManipulation.Date.DB2DisplayValue(compInfo.getFieldByName("HostingValidFrom").AsString, "");
			lblHostingValidToTxt.Text = lpwebfrontend.DataManipulation.Date.DB2DisplayValue(compInfo.getFieldByName("HostingValidTo").AsString, "");
		}


	}

	/// <summary>
	/// Builds the hosting package list, only in hosting mode. Value "0" is a blank entry, and
	/// values 1 to 19 take their texts from ids 2500 to 2518, so value n uses text id 2499 + n;
	/// value "5" shows text 2504.
	/// </summary>
	private void FillCombos()
	{
		log.Debug("CompInfo.FillCombos called");
		try
		{
			if (MelriRa.ASConfiguration.IsHosting)
			{
				// HostingPackage
				ddlHostingPackage.Items.Clear();
				ListItem li = new ListItem("", "0");
				ddlHostingPackage.Items.Add(li);
				li = new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 2500), "1");
				ddlHostingPackage.Items.Add(li);
				li = new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 2501), "2");
				ddlHostingPackage.Items.Add(li);
				li = new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 2502), "3");
				ddlHostingPackage.Items.Add(li);
				li = new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 2503), "4");
				ddlHostingPackage.Items.Add(li);
				li = new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 2504), "5");
				ddlHostingPackage.Items.Add(li);
				li = new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 2505), "6");
				ddlHostingPackage.Items.Add(li);
				li = new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 2506), "7");
				ddlHostingPackage.Items.Add(li);
				li = new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 2507), "8");
				ddlHostingPackage.Items.Add(li);
				li = new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 2508), "9");
				ddlHostingPackage.Items.Add(li);
				li = new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 2509), "10");
				ddlHostingPackage.Items.Add(li);
				li = new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 2510), "11");
				ddlHostingPackage.Items.Add(li);
				li = new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 2511), "12");
				ddlHostingPackage.Items.Add(li);
				li = new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 2512), "13");
				ddlHostingPackage.Items.Add(li);
				li = new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 2513), "14");
				ddlHostingPackage.Items.Add(li);
				li = new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 2514), "15");
				ddlHostingPackage.Items.Add(li);
				li = new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 2515), "16");
				ddlHostingPackage.Items.Add(li);
				li = new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 2516), "17");
				ddlHostingPackage.Items.Add(li);
				li = new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 2517), "18");
				ddlHostingPackage.Items.Add(li);
				li = new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 2518), "19");
				ddlHostingPackage.Items.Add(li);

				// Selects the stored package. If the stored integer is not among 0 to 19 the
				// setter throws, and the catch logs it, skipping the Enabled setting and the info
				// text.
				ddlHostingPackage.SelectedValue = compInfo.getFieldByName("HostingPackage").AsInteger.ToString();

				// Only the exact name "supervisor" can change the package; other users see a
				// disabled list.
				ddlHostingPackage.Enabled = ((lpwebfrontend.userloggedin.getFieldByName("Username").AsString == "supervisor"));

				FillHostingPackageInfo();
			}
		}
		catch (Exception ex)
		{
			log.Error("Error while filling DropDownLists: ", ex);
		}
	}

	/// <summary>
	/// Maps the selected package value to a count followed by a localized word. For example, "13"
	/// gives "500 " plus text 679. Values without a case (0, 8, 9, 10 and 19) leave the label
	/// empty. Save also calls this after a package change.
	/// </summary>
	private void FillHostingPackageInfo()
	{
		string infoText = String.Empty;

		switch (ddlHostingPackage.SelectedValue)
		{
			case "1":
				infoText = "100 " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 678);	// Samples
				break;
			case "2":
				infoText = "100 " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 678);	// Samples
				break;
			case "3":
				infoText = "200 " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 678);	// Samples
				break;
			case "4":
				infoText = "500 " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 678);	// Samples
				break;
			case "5":
				infoText = "1000 " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 678);	// Samples
				break;
			case "6":
				infoText = "2500 " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 678);	// Samples
				break;
			case "7":
				infoText = "100 " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 680);	// Projects
				break;
			case "11":
				infoText = "100 " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 679);	// Users
				break;
			case "12":
				infoText = "200 " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 679);	// Users
				break;
			case "13":
				infoText = "500 " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 679);	// Users
				break;
			case "14":
				infoText = "1000 " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 679);	// Users
				break;
			case "15":
				infoText = "5000 " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 679);	// Users
				break;
			case "16":
				infoText = "10000 " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 679);	// Users
				break;
			case "17":
				infoText = "20000 " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 679);	// Users
				break;
			case "18":
				infoText = "30000 " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 679);	// Users
				break;
		}
		lblHostingInfo.Text = infoText;
	}
	
	/// <summary>
	/// With onlyLogo true the form fields are not copied into compInfo. Upload and DeleteImage use
	/// this after changing only Logo, and the whole object is stored either way.
	/// </summary>
	private void Save(bool onlyLogo)
	{
		if (!onlyLogo)
		{
			// ****************************
			// write fields
			// ****************************

			compInfo.getFieldByName("CompanyName").AsString = tbCompanyName.Text;
			// Stores the chosen time zone Id, which FillForm selects again on the next load.
			compInfo.getFieldByName("Timezone").AsString = ddlTimezone.SelectedValue;

			if (MelriRa.ASConfiguration.IsHosting)
			{
				// Hosting fields are written only for the exact user name "supervisor", matching
				// who may edit them in FillCombos.
				if (lpwebfrontend.userloggedin.getFieldByName("Username").AsString == "supervisor")
				{
					// set hosting package
					int hostingpackage = -1;
					// An empty selection counts as 0, the blank entry's value; otherwise the value
					// is parsed as base-10 text.
					if (String.IsNullOrEmpty(ddlHostingPackage.SelectedValue))
						hostingpackage = 0;
					else 
						hostingpackage = Convert.ToInt32(ddlHostingPackage.SelectedValue, 10);

					// The info label is refreshed only when the package actually changed.
					if (compInfo.getFieldByName("HostingPackage").AsInteger != hostingpackage)
					{
						compInfo.getFieldByName("HostingPackage").AsInteger = hostingpackage;
						FillHostingPackageInfo();
					}

					compInfo.getFieldByName("HostingID").AsString = tbHostingID.Text;
					// convert display dattime into dattime do store it in the DB
					compInfo.getFieldByName("HostingValidFrom").AsDate = lpwebfrontend.GetDateFromFormated(tbHostingValidFrom.Text);
					// Display-formatted text from the date boxes is parsed back into dates by the
					// front end before storing.
					compInfo.getFieldByName("HostingValidTo").AsDate = lpwebfrontend.GetDateFromFormated(tbHostingValidTo.Text);
				}
			}
		}

		// ****************************
		// save object
		// ****************************
		try
		{
			dbp.open("", "");

			dbp.CurrentUser = lpwebfrontend.userloggedin.getFieldByName("Username").AsString;

			// storeInRecord reporting false and an exception both show the same "save.failed"
			// text; only the exception is logged.
			if (compInfo.storeInRecord(dbp))
			{
				lblInfo.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 421); //421 = Company information successfully saved.
				lblInfo.Visible = true;
			}
			else
			{
				lblError.Text = MelriRa.LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "save.failed");
				lblError.Visible = true;
			}
		}
		catch (Exception ex)
		{
			log.Error("CompanyInformationView.Save causes an exception: ", ex);
			lblError.Text = MelriRa.LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "save.failed");
			lblError.Visible = true;
		}
		finally
		{
			// The connection is closed only if it is open, which also covers an open call that
			// threw.
			if (dbp.Open)
				dbp.close();
		}

	}

	/// <summary>
	/// Saves a posted logo into the image folder, records its name and stores the record. It shows
	/// the "specify.field" error for a missing file or one that fails the image check.
	/// </summary>
	private void Upload()
	{
		// The posted name may carry a client path; Path.GetFileName below keeps only the last
		// segment.
		string fileName = uploadLogo.PostedFile.FileName;

		try
		{
			if (!String.IsNullOrEmpty(fileName))
			{
				log.Debug("Upload file: " + fileName);
				// copy logo image to server
				// use only the name of the file
				string onlyFileName = Path.GetFileName(fileName);

				// Rejects an empty name, and content that does not decode as an image whose format
				// matches the file extension.
				if (String.IsNullOrEmpty(onlyFileName) || !IsImageFile(uploadLogo.PostedFile, onlyFileName))
				{
					log.Error("Upload file is not an image: " + fileName);
					lblError.Text = MelriRa.LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblLogo.Text.Replace(":", "")); //specify.field = Please specify the '{%1}'.
					lblError.Visible = true;
					return;
				}

				// The file goes to the application's pagecontent\img folder, the same folder
				// FillForm's image URL points to.
				uploadLogo.PostedFile.SaveAs(Server.MapPath(@".\pagecontent\img\") + onlyFileName);

				compInfo.getFieldByName("Logo").AsString = onlyFileName;

				// Save(true) stores the new Logo value without taking the other, possibly edited,
				// form fields.
				Save(true);

				// Redirecting makes a fresh first request, so the form is refilled from the
				// database and the upload area switches to the image.
				Response.Redirect("CompanyInformationView.aspx");
			}
			else
			{
				log.Error("No upload file specified!");
				lblError.Text = MelriRa.LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblLogo.Text.Replace(":", "")); //specify.field = Please specify the '{%1}'.
				lblError.Visible = true;
			}
		}
		catch (Exception ex)
		{
			log.Error("CompanyInformationView.Upload causes an exception: ", ex);
			lblError.Text = MelriRa.LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "unexpected.error");
			lblError.Visible = true;
		}
	}

	/// <summary>
	/// Decodes the stream with image data validation, finds the decoder whose FormatID equals the
	/// image's raw format, and checks its ';'-separated extension patterns against the file's
	/// extension, ignoring case. For example, ".jpg" matches "*.JPG" once the '*' is trimmed, while
	/// PNG data named "logo.jpg" returns false.
	/// </summary>
	private static bool IsImageFile(HttpPostedFile file, string fileName)
	{
		string extension = Path.GetExtension(fileName);
		if (String.IsNullOrEmpty(extension))
			return false;

		try
		{
			// Image.FromStream throws ArgumentException for data that is not a valid image; the
			// catch turns that into false.
			using (System.Drawing.Image image = System.Drawing.Image.FromStream(file.InputStream, false, true))
			{
				foreach (System.Drawing.Imaging.ImageCodecInfo codec in System.Drawing.Imaging.ImageCodecInfo.GetImageDecoders())
				{
					if (codec.FormatID != image.RawFormat.Guid || codec.FilenameExtension == null)
						continue;
					foreach (string pattern in codec.FilenameExtension.Split(';'))
					{
						if (pattern.Trim().TrimStart('*').Equals(extension, StringComparison.OrdinalIgnoreCase))
							return true;
					}
				}
			}
		}
		catch (ArgumentException)
		{
			return false;
		}
		finally
		{
			// Rewinds the stream on every exit so a later SaveAs writes the whole upload.
			file.InputStream.Position = 0;
		}
		return false;
	}

	/// <summary>
	/// Clears the Logo field, deletes the file under the image folder, stores the record and
	/// reloads the page. Path.GetFileName keeps only the stored name's last segment. Any exception
	/// skips the save and redirect and shows no message.
	/// </summary>
	private void DeleteImage()
	{
		try
		{
			string fullFileName = Server.MapPath(@".\pagecontent\img\") + Path.GetFileName(compInfo.getFieldByName("Logo").AsString);

			compInfo.getFieldByName("Logo").AsString = "";

			File.Delete(fullFileName);

			Save(true);
			Response.Redirect("CompanyInformationView.aspx");
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Fills the "win" and "mac" panels from the configured license list and ignores other types. A
	/// null list shows error text 634 instead.
	/// </summary>
	private void LoadLicenceInfo()
	{
		if(MelriRa.ASConfiguration.ASLicenceInfos != null)
		{
			foreach (MelriRa.ASLicenceInfo info in MelriRa.ASConfiguration.ASLicenceInfos)
			{
				switch(info.Type)
				{
					case "win":
						log.Debug("Read win license information");
						lblActivationStateTxtWin.Text = lpwebfrontend.DataManipulation.ActivationState.DB2DisplayValue(info.ActivationState.ToString(), string.Empty);
						// DateTime.MinValue means no expiry date, so the expiry row is hidden.
						if (info.Expires == DateTime.MinValue)
						{
							divExpiresWin.Visible = false;
						}
						else
						{
							lblExpiresTxtWin.Text = info.Expires.ToString(lpwebfrontend.userloggedin.DateFormatForConversion);
						}
						// A warning result shows text 662. A result of 0 or OK shows "Error: "
						// plus CheckModuleResult when that is above 0, and nothing otherwise. Any
						// other result shows "Error: " plus the result, so OK with
						// CheckModuleResult 3 gives "Error: 3".
						lblErrorWin.Text = (info.Result == (int)MelriRa.LicenseResultState.LeaveWarningTime || info.Result == (int)MelriRa.LicenseResultState.LeaveToWarningValue) ? MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 662): //662 = Key expires soon! 
																																					(info.Result == 0 || info.Result == (int)MelriRa.LicenseResultState.OK) ? (info.CheckModuleResult > 0 ?  "Error: " + info.CheckModuleResult.ToString() : string.Empty) : "Error: " + info.Result.ToString();
						break;
						
					case "mac":
						log.Debug("Read mac license information");
						lblActivationStateTxtMac.Text = lpwebfrontend.DataManipulation.ActivationState.DB2DisplayValue(info.ActivationState.ToString(), string.Empty);
						if (info.Expires == DateTime.MinValue)
						{
							divExpiresMac.Visible = false;
						}
						else
						{
							lblExpiresTxtMac.Text = info.Expires.ToString(lpwebfrontend.userloggedin.DateFormatForConversion);
						}
						// Same rule as for the Windows panel, applied to the Macintosh labels.
						lblErrorMac.Text = (info.Result == (int)MelriRa.LicenseResultState.LeaveWarningTime || info.Result == (int)MelriRa.LicenseResultState.LeaveToWarningValue) ? MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 662) : //662 = Key expires soon! 
                                                                                                                (info.Result == 0 || info.Result == (int)MelriRa.LicenseResultState.OK) ? (info.CheckModuleResult > 0 ?  "Error: " + info.CheckModuleResult.ToString() : string.Empty) : "Error: " + info.Result.ToString();
						break;
				}
			}
		}
		else
		{
			lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 634); //The license information could not be loaded!
			lblError.Visible = true;
		}
	}

	/// <summary>
	/// Checks the key first and then the company name text box, reporting only the first missing
	/// field, and then passes both with the user's e-mail to the worker. The caller reloads the
	/// license panels afterwards.
	/// </summary>
	private void ApplyKey()
	{
		// check if the values are filled correct
		try
		{
			if(MelriRa.ASConfiguration.ASLicenceInfos != null)
			{
				if(string.IsNullOrEmpty(tbApplyKey.Text))
				{
					lblError.Text = MelriRa.LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblApplyKey.Text); //specify.field = Please specify the '{%1}'.
				}
				else if (string.IsNullOrEmpty(tbCompanyName.Text))
				{
					lblError.Text = MelriRa.LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblCompanyName.Text); //specify.field = Please specify the '{%1}'.
				}
				else
				{
					log.Debug("Apply key");
					// create license info
					MelriRa.ASLicenceInfo info = new MelriRa.ASLicenceInfo();
					info.Key = tbApplyKey.Text;
					info.CustomerName = tbCompanyName.Text;
					info.Email = lpwebfrontend.userloggedin.getFieldByName("Email").AsString;
					// An empty result means success and clears the key box; any other text is
					// shown next to the key field.
					string result = new MelriRa.ALGWASWorker().ApplyWASKey(info, lpwebfrontend.Language);
					if (String.IsNullOrEmpty(result))
					{
						// clear apply key textbox
						tbApplyKey.Text = string.Empty;
					}
					else
					{
						lblApplyKeyResult.Text = result;
					}
				}
			}
			else
			{
				lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 634); //The license information could not be loaded!
				lblError.Visible = true;
			}
		}
		catch (Exception ex)
		{
			log.Error("ApplyKey causes an exception:", ex);
			lblError.Text = MelriRa.LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "unexpected.error");
		}
	}
	#endregion Control Events
	#region Page Events

	/// <summary>
	/// Page_Load
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
	protected void Page_Load(object sender, EventArgs e)
	{
		// Read on every request; IsUserValid below checks it for the "admin" role before anything
		// else uses it.
		lpwebfrontend = (DraleLiaFrontend)Session["DraleLiaFrontend"];

		CompanyInformations collCompInfo = new CompanyInformations();

		// Check Session-User to allow access only from valid user
		bool isValidate = true;

		// Messages are reset on each request so that text from an earlier request is not shown
		// again.
		lblInfo.Visible = false;
		lblError.Text = "";
		lblErrorWin.Text = "";
		lblErrorMac.Text = "";

		isValidate = IsUserValid(lpwebfrontend, "admin");

		log.Info("AddActivationRequest.aspx");
		if (isValidate)
		{	   
			this.Master.Theme = 2;
			this.Session["ShowLPWASSidebar"]="true";

			// One connection object per session, created from the configured connection string on
			// first use.
			dbp = Session["dbp"] as SJDBProperty;
			if (dbp == null)
			{
				dbp = new SJDBProperty("",MelriRa.ASConfiguration.ConnectionString);
				Session["dbp"] = dbp;
			}

			if (!IsPostBack)
			{
				// Get the values from the database and store it in a session object
				try
				{
					dbp.open("", "");

					// Reads every company row. Exactly one row is used as is; any other count,
					// including zero, gets a new object initialised with the collection. A failed
					// read leaves compInfo null.
					if (collCompInfo.readCollFromDB(dbp, "select * from tblCompanyInformation"))
					{
						// there should be only one record in the collection
						if (collCompInfo.Count == 1)
						{
							compInfo = collCompInfo[0] as CompanyInformation;
						}
						else
						{
							compInfo = new CompanyInformation();
							compInfo.initObject(collCompInfo);
						}
					}
					else
					{
						log.Error("No company information read.");
						lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 420);	//Loading of Company information failed.
						lblError.Visible = true;
					}
				}
				catch (Exception ex)
				{
					log.Error("CompanyInformationView.Page_Load causes an exception: ", ex);
					lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 420);	//Loading of Company information failed.
					lblError.Visible = true;
				}
				finally
				{
					if (dbp.Open)
						dbp.close();
				}

				// Stored even when null, and postbacks restore whatever was stored here.
				Session["CompanyInformation"] = compInfo;
								
				//Fill Labels
				FillLabels();

				// Without a record, only the labels and the license panels are filled.
				if (compInfo != null)
				{
					//Fill Form
					FillForm();

					// initial fill comboBoxes
					FillCombos();
				}

				// fill license info elements
				LoadLicenceInfo();
			}
			else
			{
				// ****************************
				// Restore the last version of the variables
				// ****************************
				compInfo = Session["CompanyInformation"] as CompanyInformation;


				// **************************************
				// Handle the button events from the master-Page
				// Attention only lowercase
				// **************************************
				switch (Master.BtnAction)
				{
					// Actions come from the master page's buttons and are compared in lowercase.
					case "save":
						lbSave_Click(sender, e);
						break;
					case "cancel":
						lbCancel_Click(sender, e);
						break;
				}
				// Cleared so the same action is not run again on the next postback.
				Master.BtnAction = string.Empty;
			}
		}
		else
		{
			log.Debug("Access Denied!");
			// Users who fail the admin check are sent to the start page with an access-denied
			// flag.
			Response.Redirect("Start.aspx?access=denied");
		}
	}

	#endregion Page Events


	/// <summary>
	/// Hides the base Master property with a typed one; the cast throws if the page's master is not
	/// an ASMaster.
	/// </summary>
	public ASMaster Master
	{
		get
		{
			return (ASMaster)base.Master;
		}
	}

	/// <summary>
	/// Reached from the master page's "save" action in Page_Load as well as from its own event; it
	/// saves all form fields.
	/// </summary>
	protected void lbSave_Click(object sender, EventArgs e)
	{
		log.Debug("CompInfo.Send called");
		Save(false);
	}
	protected void lbCancel_Click(object sender, EventArgs e)
	{
		log.Debug("CompInfo.Cancel called");
		Response.Redirect("Start.aspx");
	}

	/// <summary>
	/// Handles the upload button; Upload redirects on success.
	/// </summary>
	protected void imgbtnUpload_Click(object sender, ImageClickEventArgs e)
	{
		log.Debug("CompInfo.Upload called");
		Upload();
	}

	/// <summary>
	/// Handles the delete button by removing the stored logo.
	/// </summary>
	protected void imgbtnDelete_Click(object sender, ImageClickEventArgs e)
	{
		log.Debug("CompInfo.Upload called");
		DeleteImage();
	}

	protected void imgbtnApplyKey_Click(object sender, ImageClickEventArgs e)
	{
		ApplyKey();
		// Reloads the panels so they show the license state after the key was applied.
		LoadLicenceInfo();
	}
}
