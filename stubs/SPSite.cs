// Stands in for SharePoint, which can't be had here: the site collection of a request, and no more.
using System;
using System.Web;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// A site collection, known here by its URL alone.
    /// </summary>
    public class SPSite
    {
        public SPSite(string serverRelativeUrl)
        {
            ServerRelativeUrl = serverRelativeUrl;
        }

        /// <summary>
        /// "/" for the root site collection, "/sites/name" for another.
        /// </summary>
        public string ServerRelativeUrl { get; private set; }
    }
}

namespace Microsoft.SharePoint.WebControls
{
    public class SPControl
    {
        /// <summary>
        /// Gives the site collection of a request by SharePoint's default managed paths:
        /// "/sites/name" when the request's path starts with that, else the root "/".
        /// </summary>
        public static SPSite GetContextSite(HttpContext context)
        {
            string[] _Segments = context.Request.Path.Split('/');
            if (_Segments.Length > 2 && _Segments[1].Equals("sites", StringComparison.OrdinalIgnoreCase) && _Segments[2].Length > 0)
                return new SPSite("/sites/" + _Segments[2]);

            return new SPSite("/");
        }
    }
}
