// Stand-in for AjaxControlToolkit.Accordion, AccordionPane and AccordionPaneCollection: the Accordion renders
// its <Panes>, each pane's <Header> and <Content>; only the content of the pane at SelectedIndex is shown,
// and a click on a header shows that pane's content instead (in the browser).
// Markup: <ajaxToolkit:Accordion runat="server" SelectedIndex="0"><Panes><ajaxToolkit:AccordionPane
// runat="server"><Header>...</Header><Content>...</Content></ajaxToolkit:AccordionPane></Panes></ajaxToolkit:Accordion>
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AjaxControlToolkit
{
    [ParseChildren(true), PersistChildren(false)]
    public class Accordion : WebControl
    {
        private AccordionPaneCollection panes;

        public Accordion() : base(HtmlTextWriterTag.Div)
        {
        }

        /// <summary>
        /// A pane opened by a header click is not sent back to the server in this stub, so after a
        /// postback the pane at SelectedIndex is shown again; the toolkit's Accordion keeps the
        /// browser's choice in its client state.
        /// </summary>
        public int SelectedIndex
        {
            get { return (int)(ViewState["SelectedIndex"] ?? 0); }
            set { ViewState["SelectedIndex"] = value; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty), Browsable(false)]
        public AccordionPaneCollection Panes
        {
            get { return panes ?? (panes = new AccordionPaneCollection(this)); }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            for (int i = 0; i < Panes.Count; i++)
                Panes[i].RenderPane(writer, i == SelectedIndex);
        }
    }

    public class AccordionPaneCollection : Collection<AccordionPane>
    {
        private readonly Accordion owner;

        public AccordionPaneCollection(Accordion owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, AccordionPane item)
        {
            base.InsertItem(index, item);
            owner.Controls.Add(item);
        }
    }

    [ParseChildren(true), PersistChildren(false)]
    public class AccordionPane : WebControl
    {
        private readonly Panel header = new Panel();
        private readonly Panel content = new Panel();

        public AccordionPane() : base(HtmlTextWriterTag.Div)
        {
        }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateInstance(TemplateInstance.Single), Browsable(false)]
        public ITemplate Header { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateInstance(TemplateInstance.Single), Browsable(false)]
        public ITemplate Content { get; set; }

        // The templates are built at Init, so the page's fields for the controls inside are set before Page_Load.
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            EnsureChildControls();
        }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            if (Header != null)
                Header.InstantiateIn(header);
            if (Content != null)
                Content.InstantiateIn(content);
            Controls.Add(header);
            Controls.Add(content);
        }

        internal void RenderPane(HtmlTextWriter writer, bool selected)
        {
            // The pane switches at once, without the toolkit's animated opening and closing.
            header.Attributes["onclick"] = "var p=this.parentNode.parentNode.children;"
                + "for(var i=0;i<p.length;i++)p[i].children[1].style.display=p[i]==this.parentNode?'':'none';";
            header.Style[HtmlTextWriterStyle.Cursor] = "pointer";
            if (selected)
                content.Style.Remove(HtmlTextWriterStyle.Display);
            else
                content.Style[HtmlTextWriterStyle.Display] = "none";
            RenderControl(writer);
        }
    }
}
