/*
 * Renders a collapsible sidebar menu as a generated div of HTML tables, then makes that div the
 * only content of the page control that has this control's ID. A caller passes the menu items
 * through Initialize. Initialize also sets whether the links are enabled and whether the sidebar
 * starts hidden, reading or seeding a session flag to decide. Page_Load then calls Generate, which
 * reads those fields. Generate lays out a three-column table (15px gutter, flexible middle, 15px
 * gutter) with a caption, one link row per item with thin separator rows between them, and a
 * footer table with username and version. Small helpers build the filler rows and cells.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;

namespace MelriRa
{
	public partial class LPWASSidebar : System.Web.UI.UserControl
	{
		/// <summary>
		/// Set by Initialize and dereferenced by Generate, so Initialize must run before Page_Load.
		/// </summary>
		LPWASMenuItems items;
		/// <summary>
		/// When true, the container gets CSS class menuhidden instead of menu.
		/// </summary>
		bool hidden;
		bool enabled;
		
		public void Initialize(LPWASMenuItems items)
		{
			Initialize(items, true, false);
		}

		/// <summary>
		/// With isHidden false, the state comes from the session key ShowLPWASSidebar, which is
		/// created as "true" on first use; the sidebar is hidden only when that value reads exactly
		/// "false". With isHidden true, the session is neither read nor written, and only this
		/// call's result hides the sidebar.
		/// </summary>
		public void Initialize(LPWASMenuItems items, bool isEnabled, bool isHidden)
		{
			this.items = items;
			this.enabled = isEnabled;
			if (isHidden == false)
			{
				if (Session["ShowLPWASSidebar"] != null)
				{
					hidden = (Session["ShowLPWASSidebar"].ToString() == "false") ? true : false;
				}
				else
				{
					Session.Add("ShowLPWASSidebar", "true");
					hidden = false;
				}
				this.hidden = (Session["ShowLPWASSidebar"].ToString() == "false") ? true : false;
			}
			else
			{
				hidden = isHidden;
			}
		}


		public void Generate()
		{
			HtmlGenericControl container = new HtmlGenericControl("div");
			container.ID = "container";
			container.Attributes.Add("name", this.ID + "_container");

			if (hidden)
				container.Attributes.Add("class", "menuhidden");
			else
				container.Attributes.Add("class", "menu");

			// Only browsers reported as ie or opera (compared in lowercase) get a fixed left
			// offset and a 685px height inline.
			if ((Request.Browser.Browser.ToLower() == "ie") || (Request.Browser.Browser.ToLower() == "opera"))
				container.Attributes.Add("style", "left: 0px; height: 685px;");


			HtmlTable table = new HtmlTable();
			table.CellSpacing = 0;
			table.CellPadding = 0;
			table.ID = "TableSidebar";
			table.Attributes.Add("class", "Sidebar");


			// This first row only sets the column widths that every later three-cell row and the
			// three-column spans line up with.
			HtmlTableRow HR = new HtmlTableRow();
			HtmlTableCell c = new HtmlTableCell("td");
			c.Width = "15px";
			HR.Cells.Add(c);
			c = new HtmlTableCell("td");
			c.Width = "*%";
			HR.Cells.Add(c);
			c = new HtmlTableCell("td");
			c.Width = "15px";
			HR.Cells.Add(c);
			table.Rows.Add(HR);

			HtmlTableRow div = new HtmlTableRow();
			
			div.Controls.Add(EmptyCell());


			Label lblCaption = new Label();
			lblCaption.ID = "lblCaption";
			lblCaption.Text = items.Header;
			lblCaption.CssClass = "SidebarCaption";
			lblCaption.Attributes.Add("name", this.ID + "_lblCaption");
		
			HtmlTableCell c2 = new HtmlTableCell("td");
			c2.Controls.Add(lblCaption);
			div.Cells.Add(c2);
			
			div.Cells.Add(EmptyCell());
			// This spacer is appended to the table's controls before the caption row is added, so
			// it sits between the width row and the caption.
			table.Controls.Add(PlaceHolder());

			table.Rows.Add(div);
			table.Controls.Add(EmptyRow());

			for (int i = 0; i < items.Count; i++)
			{
				HtmlTableRow hr = new HtmlTableRow();
				LPWASMenuItem item = items.Get(i);


                HyperLink Hyper = new HyperLink();
                Hyper.Text = item.Text;


                // A URL starting with http or ftp in any case is kept as given; any other URL is
                // taken as relative to the parent folder, e.g. Reports.aspx becomes
                // ../Reports.aspx.
                if (item.Url.ToLower().StartsWith("http") || item.Url.ToLower().StartsWith("ftp"))
                {
                    Hyper.NavigateUrl = item.Url;
                }
                else
                {
                    Hyper.NavigateUrl = "../" + item.Url;
                }
                
                Hyper.CssClass = item.CssClass;
                Hyper.Target = item.Target;
                // All item links share the enabled flag passed to Initialize.
                Hyper.Enabled = enabled;

                HtmlTableCell cc = new HtmlTableCell("td");
				cc.Controls.Add(Hyper);

				hr.Cells.Add(EmptyCell());
				hr.Cells.Add(cc);
				hr.Cells.Add(EmptyCell());

				table.Rows.Add(hr);
				// A thin separator row follows each item, including the last one.
				table.Rows.Add(GrayRow());
			}

			table.Controls.Add(PlaceHolder());

			container.Controls.Add(table);


			// FOOTER
			HtmlGenericControl footer = new HtmlGenericControl("div");

			table = new HtmlTable();
			table.CellPadding = 0;
			table.CellSpacing = 0;
			footer.Attributes.Add("class", "SidebarFooter");

			HR = new HtmlTableRow();
			c = new HtmlTableCell("td");
			c.Width = "15px";
			HR.Cells.Add(c);
			c = new HtmlTableCell("td");
			c.Width = "*%";
			HR.Cells.Add(c);
			c = new HtmlTableCell("td");
			c.Width = "15px";
			HR.Cells.Add(c);
			table.Rows.Add(HR);
			table.Controls.Add(PlaceHolder());
			
			HtmlTableRow DivFooter = new HtmlTableRow();
			DivFooter.Cells.Add(EmptyCell());
			
			HtmlTableCell divUsermsg = new HtmlTableCell("td");
			divUsermsg.VAlign = "bottom";
			Label lblFooterMsg = new Label();
			lblFooterMsg.ID = "lblUsername";
			lblFooterMsg.Text = items.Username;
			lblFooterMsg.CssClass = "UserInfo";
			divUsermsg.Controls.Add(lblFooterMsg);

			DivFooter.Cells.Add(divUsermsg);
			DivFooter.Cells.Add(EmptyCell());
			table.Rows.Add(DivFooter);
			
			DivFooter = new HtmlTableRow();
			DivFooter.Cells.Add(EmptyCell());
			
			divUsermsg = new HtmlTableCell("td");
			lblFooterMsg = new Label();
			lblFooterMsg.ID = "lblVersion";
			lblFooterMsg.Text = items.Version;
			lblFooterMsg.CssClass = "Version";
			divUsermsg.Controls.Add(lblFooterMsg);
			
			DivFooter.Controls.Add(divUsermsg);
			DivFooter.Cells.Add(EmptyCell());
			
			table.Rows.Add(DivFooter);
			footer.Controls.Add(table);

			// This spacer still lands in the footer table, because table refers to the same object
			// that was already placed in footer.
			table.Controls.Add(PlaceHolder());

			container.Controls.Add(footer);

			// zusammenklappen / ausklappen
			container.Controls.Add(FoldExpand());

			// Looks up the page control with this control's ID, drops whatever it holds and makes
			// the container its only child; since Page_Load calls this, the sidebar is rebuilt on
			// every request.
			Control c3 = DraleLiaFrontend.FindControl(this.Page, this.ID);
			c3.Controls.Clear();
			c3.Controls.Add(container);
		}

		private HtmlGenericControl FoldExpand()
		{
			// Produces an empty script element carrying JavaScript language and type attributes;
			// it is appended last in the container.
			HtmlGenericControl mypanel = new HtmlGenericControl("script");
			mypanel.Attributes.Add("language", "javascript");
			mypanel.Attributes.Add("type", "text/javascript");
			return mypanel;
		}

		
		private HtmlTableCell EmptyCell()
		{
			HtmlTableCell c = new HtmlTableCell("td");
			c.InnerHtml = "&nbsp;";
			return c;
		}

		/// <summary>
		/// A 10px-tall spacer row whose single cell spans all three columns.
		/// </summary>
		private HtmlTableRow PlaceHolder()
		{
			HtmlTableRow div = new HtmlTableRow();
			HtmlTableCell c = new HtmlTableCell("td");
			c.ColSpan = 3;
			c.Height = "10px";
			div.Controls.Add(c);
			return div;
		}

		/// <summary>
		/// A blank row whose single cell spans all three columns and holds a non-breaking space, so
		/// it keeps one line of height.
		/// </summary>
		private HtmlTableRow EmptyRow()
		{
			HtmlTableRow div = new HtmlTableRow();
			HtmlTableCell c = new HtmlTableCell("td");
			c.ColSpan = 3;
			c.InnerHtml = "&nbsp;";
			div.Controls.Add(c);
			return div;
		}

		/// <summary>
		/// Separator row: EmptyCell fills the gutter cells, which are then emptied again, leaving
		/// only the middle cell styled GrayLine; the whole row is 2px tall.
		/// </summary>
		private HtmlTableRow GrayRow()
		{
			HtmlTableCell c = new HtmlTableCell("td");
			c.Attributes.Add("class", "GrayLine");
			
			HtmlTableRow GrayLine = new HtmlTableRow();
			GrayLine.Cells.Add(EmptyCell());
			GrayLine.Cells[0].InnerHtml="";
			GrayLine.Cells.Add(c);
			GrayLine.Cells.Add(EmptyCell());
			GrayLine.Cells[2].InnerHtml="";
			GrayLine.Height = "2px";
			return GrayLine;
		}




		/// <summary>
		/// Generate relies on Initialize having been called earlier in the page lifecycle.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
		{
			this.Generate();
		}
	}
}
