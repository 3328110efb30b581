/*
 * Replaces the page's local and global breadcrumb placeholders with configured markup when a
 * shared flag for each is set, and supplies a custom settings pane for editing them.
 * CreateChildControls finds each placeholder by walking up the control tree from the web part,
 * clears its children and inserts a LiteralControl built from the configured text. GetToolParts
 * pairs the standard tool part with GalvoRixActiveBreadcrumbToolPart. That tool part loads the
 * four properties into checkboxes and multiline textboxes, adds client script that enables each
 * textbox only while its checkbox is ticked, and copies the values back in ApplyChanges.
 */
using System.ComponentModel;
using System.Web.UI;
using System.Xml.Serialization;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;

namespace GalvoRix 
{
    [DisplayName("GalvoRix.com Active Breadcrumb Adjuster Web Part")]
    [Category("GalvoRix.com")]
    [XmlRoot(Namespace = "GalvoRix")]
    public class AlviRel : Microsoft.SharePoint.WebPartPages.WebPart
    {
        /// <summary>
        /// These IDs are what the two Get methods compare against, and they are also echoed in the
        /// warning shown when no control with that ID is found.
        /// </summary>
        public const string GLOBAL_BREADCRUMB_ID = "PlaceHolderGlobalNavigation";
        public const string LOCAL_BREADCRUMB_ID = "PlaceHolderTitleBreadcrumb";


        #region All Properties
        /// <summary>
        /// Shared storage keeps one value per web part instance for every user instead of a
        /// per-user personalized value.
        /// </summary>
        [FriendlyNameAttribute("Adjust Global Breadcrumb")]
        [Browsable(true)]
        [Category("GalvoRix.com Active Breadcrumb Adjuster Web Part")]
        [WebPartStorageAttribute(Storage.Shared)]
        public bool AdjustGlobalBreadcrumb { get; set; }

        [FriendlyNameAttribute("Adjust Local Breadcrumb")]
        [Browsable(true)]
        [Category("GalvoRix.com Active Breadcrumb Adjuster Web Part")]
        [WebPartStorageAttribute(Storage.Shared)]
        public bool AdjustLocalBreadcrumb { get; set; }

        /// <summary>
        /// This text goes through ArkContext.Instance.GetTransformedRoot, and the result is
        /// inserted as a LiteralControl, which renders its text as-is, so markup typed here reaches
        /// the page unchanged.
        /// </summary>
        [FriendlyNameAttribute("New Global Breadcrumb")]
        [Browsable(true)]
        [Category("GalvoRix.com Active Breadcrumb Adjuster Web Part")]
        [WebPartStorageAttribute(Storage.Shared)]
        public string NewGlobalBreadcrumb { get; set; }

        [FriendlyNameAttribute("New Local Breadcrumb")]
        [Browsable(true)]
        [Category("GalvoRix.com Active Breadcrumb Adjuster Web Part")]
        [WebPartStorageAttribute(Storage.Shared)]
        public string NewLocalBreadcrumb { get; set; }
        #endregion


        /// <summary>
        /// Replaces the local and global breadcrumbs with the configured content.
        /// </summary>
        protected override void CreateChildControls()
        {
            // The outer try sends every failure below to ArkUI.Instance.PrintException instead of
            // letting it escape the page, including the LicenseException from a failed key check.
            try
            {
                // When the key check returns false, the throw skips all breadcrumb changes and the
                // exception message becomes the only output.
                if (!LicenseManager.Instance.ValidateKey("ActiveBreadcrumbWebPart"))
                    throw new LicenseException("<strong><u>Your trial license has expired.</u> Please purchase a valid license from http://www.galvorix.example/ if you wish to continue using this product.</strong>");

                // Removing the chrome hides the part's title bar and border, so a successful run
                // adds nothing visible. An exception from this setter is swallowed so it cannot
                // stop the replacement.
                try { this.ChromeType = System.Web.UI.WebControls.WebParts.PartChromeType.None; } catch { }
                base.CreateChildControls();

                // The two placeholders are handled independently, local first. A missing one only
                // appends a warning to this part's own Controls, and processing continues with the
                // other.
                if (AdjustLocalBreadcrumb)
                {
                    Control _LocalBreadcrumbControl = GetLocalBreadcrumb();

                    // A null result means no direct child of any ancestor had the ID.
                    if (_LocalBreadcrumbControl == null)
                        Controls.Add(new LiteralControl("<strong>Attention: </strong> Cannot find local breadcrumb (" + LOCAL_BREADCRUMB_ID + ")<br />"));
                    else
                    {
                        // Clearing first means only the new literal renders inside the
                        // placeholder, which keeps its own position and ID. For example, with
                        // NewLocalBreadcrumb set to "Home > Reports", the placeholder shows just
                        // the string returned for that text.
                        _LocalBreadcrumbControl.Controls.Clear();
                        _LocalBreadcrumbControl.Controls.Add(new LiteralControl(ArkContext.Instance.GetTransformedRoot(NewLocalBreadcrumb)));
                    }
                }

                if (AdjustGlobalBreadcrumb)
                {
                    Control _GlobalBreadcrumbControl = GetGlobalBreadcrumb();

                    if (_GlobalBreadcrumbControl == null)
                        Controls.Add(new LiteralControl("<strong>Attention: </strong> Cannot find global breadcrumb (" + GLOBAL_BREADCRUMB_ID + ")<br />"));
                    else
                    {
                        _GlobalBreadcrumbControl.Controls.Clear();
                        _GlobalBreadcrumbControl.Controls.Add(new LiteralControl(ArkContext.Instance.GetTransformedRoot(NewGlobalBreadcrumb)));
                    }
                }
            }
            catch (System.Exception e)
            {
                ArkUI.Instance.PrintException(this, e);
            }
        }


        /// <summary>
        /// Retrieves the local breadcrumb <code>Control</code>.
        /// <seealso cref="LOCAL_BREADCRUMB_ID"/>
        /// </summary>
        /// <returns>the Control if found; null otherwise</returns>
        protected Control GetLocalBreadcrumb()
        {
            // The search checks the direct children of this.Parent, then of each ancestor above
            // it, and returns the first ID match in Controls order. For a tree Page > Form > Zone
            // > AlviRel, it checks Zone's children, then Form's, then Page's. A placeholder nested
            // inside a sibling container is never inspected.
            for (Control _CurParent = this.Parent; _CurParent != null; _CurParent = _CurParent.Parent)
                foreach (Control _ChildControl in _CurParent.Controls)
                    if (_ChildControl.ID == LOCAL_BREADCRUMB_ID)
                        return _ChildControl;

            // This is reached after passing the root with no match.
            return null;
        }

        /// <summary>
        /// Retrieves the global breadcrumb <code>Control</code>.
        /// <seealso cref="GLOBAL_BREADCRUMB_ID"/>
        /// </summary>
        /// <returns>the Control if found; null otherwise</returns>
        protected Control GetGlobalBreadcrumb()
        {
            // This is the same upward search as GetLocalBreadcrumb, differing only in the ID
            // compared.
            for (Control _CurParent = this.Parent; _CurParent != null; _CurParent = _CurParent.Parent)
                foreach (Control _ChildControl in _CurParent.Controls)
                    if (_ChildControl.ID == GLOBAL_BREADCRUMB_ID)
                        return _ChildControl;

            return null;
        }


        /// <returns>the ToolParts, as shown in the SharePoint web part's properties</returns>
        public override ToolPart[] GetToolParts()
        {
            // Index 0 holds the standard tool part with the common web part settings. Index 1
            // holds the pane that edits the four breadcrumb properties.
            ToolPart[] toolparts = new ToolPart[2];
            toolparts[0] = new WebPartToolPart();
            toolparts[1] = new GalvoRixActiveBreadcrumbToolPart();

            return toolparts;
        }
    }


    /// <summary>
    /// Settings pane that edits the four breadcrumb properties of the selected AlviRel.
    /// </summary>
    internal class GalvoRixActiveBreadcrumbToolPart : ToolPart
    {
        /// <summary>
        /// The getter recasts the tool pane's selected part on every access, so no reference to the
        /// web part is cached.
        /// </summary>
        protected AlviRel MyWebPart
        {
            get
            {
                // This tool part is only returned by AlviRel.GetToolParts, so the selected part
                // is expected to be a AlviRel. Any other part type makes this cast throw.
                return ((AlviRel)ParentToolPane.SelectedWebPart);
            }
        }

        /// <summary>
        /// These fields are assigned in CreateChildControls and read in ApplyChanges, so
        /// ApplyChanges depends on the child controls already existing.
        /// </summary>
        protected System.Web.UI.WebControls.TextBox ctlNewLocalBreadcrumb;
        protected System.Web.UI.WebControls.CheckBox ctlAdjustLocalBreadcrumb;
        protected System.Web.UI.WebControls.TextBox ctlNewGlobalBreadcrumb;
        protected System.Web.UI.WebControls.CheckBox ctlAdjustGlobalBreadcrumb;


        public GalvoRixActiveBreadcrumbToolPart() : base()
        {
            this.Title = "GalvoRix.com Active Breadcrumb Adjuster Web Part";
        }

        protected override void CreateChildControls() 
        {
            base.CreateChildControls();

            ctlAdjustLocalBreadcrumb = new System.Web.UI.WebControls.CheckBox();
            ctlAdjustLocalBreadcrumb.ID = "ctlAdjustLocalBreadcrumb";
            ctlAdjustLocalBreadcrumb.Text = "Custom Page Breadcrumb";
            // Each control starts from the web part's current value. A null breadcrumb string
            // shows as an empty textbox, because TextBox.Text returns an empty string for null.
            ctlAdjustLocalBreadcrumb.Checked = MyWebPart.AdjustLocalBreadcrumb;
            // The onclick calls a client function defined in the script literal added last, so the
            // function names here and in that script must stay identical.
            ctlAdjustLocalBreadcrumb.Attributes.Add("onclick", "onClickAdjustLocalBreadcrumb();");
            this.Controls.Add(ctlAdjustLocalBreadcrumb);
            this.Controls.Add(new LiteralControl("<br /><br />"));

            ctlNewLocalBreadcrumb = new System.Web.UI.WebControls.TextBox();
            ctlNewLocalBreadcrumb.ID = "ctlNewLocalBreadcrumb";
            ctlNewLocalBreadcrumb.Text = MyWebPart.NewLocalBreadcrumb;
            ctlNewLocalBreadcrumb.Width = System.Web.UI.WebControls.Unit.Pixel(300);
            ctlNewLocalBreadcrumb.Height = System.Web.UI.WebControls.Unit.Pixel(100);
            ctlNewLocalBreadcrumb.TextMode = System.Web.UI.WebControls.TextBoxMode.MultiLine;
            this.Controls.Add(ctlNewLocalBreadcrumb);
            this.Controls.Add(new LiteralControl("<br /><br />"));

            ctlAdjustGlobalBreadcrumb = new System.Web.UI.WebControls.CheckBox();
            ctlAdjustGlobalBreadcrumb.ID = "ctlAdjustGlobalBreadcrumb";
            ctlAdjustGlobalBreadcrumb.Text = "Custom Global Breadcrumb";
            ctlAdjustGlobalBreadcrumb.Checked = MyWebPart.AdjustGlobalBreadcrumb;
            ctlAdjustGlobalBreadcrumb.Attributes.Add("onclick", "onClickAdjustGlobalBreadcrumb();");
            this.Controls.Add(ctlAdjustGlobalBreadcrumb);
            this.Controls.Add(new LiteralControl("<br /><br />"));

            ctlNewGlobalBreadcrumb = new System.Web.UI.WebControls.TextBox();
            ctlNewGlobalBreadcrumb.ID = "ctlNewGlobalBreadcrumb";
            ctlNewGlobalBreadcrumb.Text = MyWebPart.NewGlobalBreadcrumb;
            ctlNewGlobalBreadcrumb.Width = System.Web.UI.WebControls.Unit.Pixel(300);
            ctlNewGlobalBreadcrumb.Height = System.Web.UI.WebControls.Unit.Pixel(100);
            ctlNewGlobalBreadcrumb.TextMode = System.Web.UI.WebControls.TextBoxMode.MultiLine;
            this.Controls.Add(ctlNewGlobalBreadcrumb);
            this.Controls.Add(new LiteralControl("<br /><br />"));

            // The script is built after all four controls are added, so their ClientID values
            // match the rendered element IDs. It is also emitted after them, so getElementById
            // finds those elements when the inline script runs. The two trailing calls run once on
            // load, leaving each textbox disabled while its checkbox is unchecked.
            this.Controls.Add(new LiteralControl(@"
            <script language='javascript' type='text/javascript'><!--
            function onClickAdjustLocalBreadcrumb() {
                if (document.getElementById(""" + ctlAdjustLocalBreadcrumb.ClientID + @""").checked) {
                    document.getElementById(""" + ctlNewLocalBreadcrumb.ClientID + @""").disabled = '';
                } else {
                    document.getElementById(""" + ctlNewLocalBreadcrumb.ClientID + @""").disabled = 'disabled';
                }
            }
            function onClickAdjustGlobalBreadcrumb() {
                if (document.getElementById(""" + ctlAdjustGlobalBreadcrumb.ClientID + @""").checked) {
                    document.getElementById(""" + ctlNewGlobalBreadcrumb.ClientID + @""").disabled = '';
                } else {
                    document.getElementById(""" + ctlNewGlobalBreadcrumb.ClientID + @""").disabled = 'disabled';
                }
            }
            onClickAdjustLocalBreadcrumb();
            onClickAdjustGlobalBreadcrumb();
            --></script>
            "));
        }

        public override void ApplyChanges()
        {
            // The base call runs first, then the four values are copied back. None of the
            // assignments depends on another, so their order is free.
            base.ApplyChanges();

            // Text is copied verbatim, so an empty textbox stores an empty string rather than
            // null.
            MyWebPart.NewLocalBreadcrumb = ctlNewLocalBreadcrumb.Text;
            MyWebPart.AdjustLocalBreadcrumb = ctlAdjustLocalBreadcrumb.Checked;
            MyWebPart.NewGlobalBreadcrumb = ctlNewGlobalBreadcrumb.Text;
            MyWebPart.AdjustGlobalBreadcrumb = ctlAdjustGlobalBreadcrumb.Checked;
        }
    }
}
