/*
 * Shows a user's due notifications one at a time and records each answer. The session holds a
 * collection of due notifications; the first load shows the head of it, and the OK or Reject
 * button sends the shown id back through a hidden field so the notification is marked seen, with a
 * rejected flag, before the next head is shown. When none remain, the user is sent to the URL
 * saved in the session, or to Start.aspx. The database property object is kept in the session and
 * shared with other pages.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using MelriRa;
using PelteLin.NET;
using System.Reflection;
using System.Web.UI.HtmlControls;
using MKLanguageCollection;

public partial class Notification : ActivationServerPage
{
    private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

    DraleLiaFrontend lpwebfrontend;
    SJDBProperty dbp;

    protected void Page_Load(object sender, EventArgs e)
    {
        lpwebfrontend = (DraleLiaFrontend)Session["DraleLiaFrontend"];

        // The user is checked before anything else is rendered.
        this.IsUserValid(lpwebfrontend, "no");

        dbp = Session["dbp"] as SJDBProperty;
        if (dbp == null)
        {
            dbp = new SJDBProperty("", ASConfiguration.ConnectionString);
            Session["dbp"] = dbp;
        }

        // Only the first load shows a notification; on postback the button handlers do it after
        // recording the answer.
        if (!IsPostBack)
        {
            HandleNotifications(string.Empty, false);
        }
    }

    #region Protected Control Events

    protected void btnOk_Click(object sender, EventArgs e)
    {
        dbp = Session["dbp"] as SJDBProperty;
        if (dbp == null)
        {
            dbp = new SJDBProperty("", ASConfiguration.ConnectionString);
            Session["dbp"] = dbp;
        }

        // The hidden field holds the id of the notification that was on screen, set when it was
        // rendered.
        HandleNotifications(hfNotificationId.Value, false);
    }

    protected void btnReject_Click(object sender, EventArgs e)
    {
        dbp = Session["dbp"] as SJDBProperty;
        if (dbp == null)
        {
            dbp = new SJDBProperty("", ASConfiguration.ConnectionString);
            Session["dbp"] = dbp;
        }

        HandleNotifications(hfNotificationId.Value, true);
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// An empty id skips recording and only displays the current head of the list, which is how the
    /// first load uses this method.
    /// </summary>
    private void HandleNotifications(string id, bool rejected)
    {
        try
        {
            ASNotifications notifications = Session["DueNotifications"] as ASNotifications;
            if (!string.IsNullOrEmpty(id))
            {
                notifications.NotficationSeen(id, rejected, lpwebfrontend.userloggedin, dbp);
            }

            // The notification shown is whatever sits at index 0 after the seen call, so the order
            // of the session collection decides the sequence.
            if (notifications.Count > 0)
            {
                ASNotification notification = notifications[0];

                // Text in the user's language is used when it exists; otherwise the "en" entry is
                // used.
                if (notification.Languages[LanguageCollection.Languages[lpwebfrontend.Language].Code] != null)
                {
                    lblHead.Text = notification.Languages[LanguageCollection.Languages[lpwebfrontend.Language].Code].Title;
                    lblBody.Text = notification.Languages[LanguageCollection.Languages[lpwebfrontend.Language].Code].NotificationText;
                }
                else
                {
                    lblHead.Text = notification.Languages["en"].Title;
                    lblBody.Text = notification.Languages["en"].NotificationText;
                }

                // The Reject button is displayed only when ShowType is exactly "rejectable"; it is
                // hidden by CSS, not removed.
                if (notification.ShowType == "rejectable")
                {
                    this.btnReject.Style.Add(HtmlTextWriterStyle.Display, "inherit");
                }
                else
                {
                    this.btnReject.Style.Add(HtmlTextWriterStyle.Display, "none");
                }

                hfNotificationId.Value = notification.Id;
            }
            else
            {
                object sOriginURL = Session["OriginURL"];

                if (sOriginURL != null && !String.IsNullOrEmpty(sOriginURL.ToString()))
                {
                    // The origin URL is removed before redirecting, so it is used only once.
                    Session.Remove("OriginURL");
                    Response.Redirect(sOriginURL.ToString());
                }
                else
                {
                    Response.Redirect("Start.aspx");
                }
            }
        }
        catch (Exception ex)
        {
            log.Error("Notification.HandleNotifications cause an exception:", ex);
        }
    }
    #endregion
}
