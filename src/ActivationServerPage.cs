/*
 * Provides a page base class whose IsUserValid lets a request through only when the session holds
 * a user name and the frontend's logged-in user has the requested right flag. When the session
 * check fails, the current URL is kept in session and the caller is redirected to the login page.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using PelteLin.NET;
using DraleLia;
using MelriRa;

public class ActivationServerPage : System.Web.UI.Page
{
	protected bool IsUserValid(DraleLiaFrontend lpwebfrontend, string checkRight)
	{
		bool result = false;
		try
		{
			// A missing Username entry makes ToString throw, and the catch below sends the caller
			// through the same login redirect.
			if (!string.IsNullOrEmpty(Session["Username"].ToString()))
			{
				// Right codes are matched case-insensitively; a code that matches no case leaves
				// the result false.
				switch (checkRight.ToLower())
				{
					case "no":
						result = true;
						break;
					case "rep":
						result = lpwebfrontend.userloggedin.getFieldByName("Reports").AsBoolean;
						break;
					case "vam":
						result = lpwebfrontend.userloggedin.getFieldByName("ViewAndModify").AsBoolean;
						break;
					case "key":
						result = lpwebfrontend.userloggedin.getFieldByName("CreateKeys").AsBoolean;
						break;
					case "tls":
						result = lpwebfrontend.userloggedin.getFieldByName("Tools").AsBoolean;
						break;
					case "admin":
						result = lpwebfrontend.userloggedin.getFieldByName("IsAdministrator").AsBoolean;
						break;
				}
			}
			else
			{
				// remember URL from where the user comes to get back after login
				Session.Add("OriginURL", Request.Url.OriginalString);
				Response.Redirect("Login.aspx?timeout=true");
			}
		}
		catch (Exception)
		{
			// remember URL from where the user comes to get back after login
			Session.Add("OriginURL", Request.Url.OriginalString);
			Response.Redirect("Login.aspx?timeout=true");
		}
		return result;
	}
}
