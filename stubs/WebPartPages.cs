// Stands in for SharePoint, which can't be had here: the parts of Microsoft.SharePoint.WebPartPages
// that GalvoRix calls, and no more.
using System;
using System.Web;
using System.Web.UI;

namespace Microsoft.SharePoint.WebPartPages
{
    /// <summary>
    /// Web part that renders only its child controls: Mono's ASP.NET WebPart can't render its own
    /// outer tag.
    /// </summary>
    public abstract class WebPart : System.Web.UI.WebControls.WebParts.WebPart
    {
        /// <returns>the ToolParts shown in the web part's settings pane</returns>
        public virtual ToolPart[] GetToolParts()
        {
            return new ToolPart[0];
        }

        protected override void Render(HtmlTextWriter writer)
        {
            RenderChildren(writer);
        }
    }


    /// <summary>
    /// The settings pane: holds the tool parts of the web part being edited.
    /// </summary>
    public class ToolPane : Control
    {
        public WebPart SelectedWebPart { get; set; }
    }


    /// <summary>
    /// One section of the settings pane, under its title; a naming container, so the IDs of its
    /// controls don't clash with another tool part's.
    /// </summary>
    public abstract class ToolPart : Control, INamingContainer
    {
        public string Title { get; set; }

        /// <summary>
        /// The ToolPane that holds this tool part.
        /// </summary>
        public ToolPane ParentToolPane
        {
            get
            {
                return Parent as ToolPane;
            }
        }

        /// <summary>
        /// Copies the values of the tool part's controls into the selected web part; called when the
        /// pane's changes are applied.
        /// </summary>
        public virtual void ApplyChanges()
        {
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(Title))
                writer.Write("<h3>" + HttpUtility.HtmlEncode(Title) + "</h3>");
            RenderChildren(writer);
        }
    }


    /// <summary>
    /// The tool part of a web part's standard settings.
    /// </summary>
    public class WebPartToolPart : ToolPart
    {
    }


    /// <summary>
    /// Where a property's value is kept: Shared means one value for every user of the page.
    /// </summary>
    public enum Storage
    {
        Shared
    }


    /// <summary>
    /// Names a web part property as the settings pane shows it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class FriendlyNameAttribute : Attribute
    {
        public FriendlyNameAttribute(string name)
        {
        }
    }


    /// <summary>
    /// Says where a web part property's value is kept.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class WebPartStorageAttribute : Attribute
    {
        public WebPartStorageAttribute(Storage storage)
        {
        }
    }
}
