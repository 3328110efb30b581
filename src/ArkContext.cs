using System.Web;
using Microsoft.SharePoint.WebControls;

namespace GalvoRix
{
    /// <summary>
    /// What GalvoRix parts know of the request they serve.
    /// </summary>
    public class ArkContext
    {
        public static readonly ArkContext Instance = new ArkContext();

        /// <returns>the text with each "~/" replaced by the current site collection's root URL ("/" at
        /// the root, "/sites/team/" under /sites/team)</returns>
        public string GetTransformedRoot(string text)
        {
            return text.Replace("~/", SPControl.GetContextSite(HttpContext.Current).ServerRelativeUrl.TrimEnd('/') + "/");
        }
    }
}
