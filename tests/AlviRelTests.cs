using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.WebPartPages;
using Xunit;

namespace GalvoRix.Tests
{
    public class AlviRelTests
    {
        /// <summary>
        /// Exposes the placeholder lookup.
        /// </summary>
        private class ExposedAlviRel : AlviRel
        {
            /// <summary>
            /// Local and Global reach the protected lookups, so a test can check which placeholder
            /// they return without rendering anything.
            /// </summary>
            public Control Local()
            {
                return GetLocalBreadcrumb();
            }

            public Control Global()
            {
                return GetGlobalBreadcrumb();
            }
        }

        /// <summary>
        /// The fixed text lets a test compare the placeholder's rendering with what it held before
        /// the part ran.
        /// </summary>
        private static PlaceHolder Placeholder(string id, string content)
        {
            PlaceHolder _PlaceHolder = new PlaceHolder { ID = id };
            _PlaceHolder.Controls.Add(new LiteralControl(content));
            return _PlaceHolder;
        }

        /// <summary>
        /// Renders only this control and its children into a string, with no response involved.
        /// </summary>
        private static string Render(Control control)
        {
            StringWriter _Writer = new StringWriter();
            control.RenderControl(new HtmlTextWriter(_Writer));
            return _Writer.ToString();
        }

        [Fact]
        public void PageShowsTrialExpiredAndKeepsBothBreadcrumbs()
        {
            Page _Page = new Page();
            PlaceHolder _Global = Placeholder(AlviRel.GLOBAL_BREADCRUMB_ID, "Home | Sites");
            PlaceHolder _Local = Placeholder(AlviRel.LOCAL_BREADCRUMB_ID, "Home &gt; Team");
            AlviRel _Part = new AlviRel { AdjustGlobalBreadcrumb = true, AdjustLocalBreadcrumb = true, NewGlobalBreadcrumb = "New global", NewLocalBreadcrumb = "New local" };
            _Page.Controls.Add(_Global);
            _Page.Controls.Add(_Local);
            // The placeholders are direct children of the page, which is the part's parent, so the
            // part's lookup finds them there.
            _Page.Controls.Add(_Part);

            // FindControl makes the part's child controls, as the page does before rendering.
            _Part.FindControl("none");

            // No licence key is set, and the test expects the expired-trial message. Both
            // breadcrumbs must still render their original text, even though both adjustments are
            // on.
            Assert.Contains("Your trial license has expired.", Render(_Part));
            Assert.Equal("Home | Sites", Render(_Global));
            Assert.Equal("Home &gt; Team", Render(_Local));
        }

        [Fact]
        public void SettingsPaneEditsTheFourSettings()
        {
            AlviRel _Part = new AlviRel { AdjustGlobalBreadcrumb = true, NewGlobalBreadcrumb = "Global", NewLocalBreadcrumb = "Local" };
            ToolPart[] _ToolParts = _Part.GetToolParts();
            // The first tool part holds the standard settings and the second is the part's own;
            // the second is checked by its type name alone.
            Assert.Equal(2, _ToolParts.Length);
            Assert.IsType<WebPartToolPart>(_ToolParts[0]);
            Assert.Equal("GalvoRixActiveBreadcrumbToolPart", _ToolParts[1].GetType().Name);

            ToolPart _ToolPart = _ToolParts[1];
            ToolPane _Pane = new ToolPane { SelectedWebPart = _Part };
            Page _Page = new Page();
            _Page.Controls.Add(_Pane);
            // Once the tool part sits in a pane whose SelectedWebPart is the part, its controls
            // show the part's values: the local box is unchecked, and the texts match the part's
            // settings.
            _Pane.Controls.Add(_ToolPart);
            CheckBox _AdjustLocal = (CheckBox)_ToolPart.FindControl("ctlAdjustLocalBreadcrumb");
            CheckBox _AdjustGlobal = (CheckBox)_ToolPart.FindControl("ctlAdjustGlobalBreadcrumb");
            TextBox _NewLocal = (TextBox)_ToolPart.FindControl("ctlNewLocalBreadcrumb");
            TextBox _NewGlobal = (TextBox)_ToolPart.FindControl("ctlNewGlobalBreadcrumb");
            Assert.False(_AdjustLocal.Checked);
            Assert.True(_AdjustGlobal.Checked);
            Assert.Equal("Local", _NewLocal.Text);
            Assert.Equal("Global", _NewGlobal.Text);
            // The tool part's last child is a literal holding script, and each control's ClientID
            // must appear in it within quotes.
            string _Script = ((LiteralControl)_ToolPart.Controls[_ToolPart.Controls.Count - 1]).Text;
            foreach (Control _Control in new Control[] { _AdjustLocal, _AdjustGlobal, _NewLocal, _NewGlobal })
                Assert.Contains("\"" + _Control.ClientID + "\"", _Script);

            _AdjustLocal.Checked = true;
            _AdjustGlobal.Checked = false;
            // The "~/" values are copied back by ApplyChanges exactly as typed, without being
            // expanded.
            _NewLocal.Text = "~/local";
            _NewGlobal.Text = "~/global";
            _ToolPart.ApplyChanges();

            Assert.True(_Part.AdjustLocalBreadcrumb);
            Assert.False(_Part.AdjustGlobalBreadcrumb);
            Assert.Equal("~/local", _Part.NewLocalBreadcrumb);
            Assert.Equal("~/global", _Part.NewGlobalBreadcrumb);
        }

        [Fact]
        public void NearestAncestorsDirectChildIsTheBreadcrumb()
        {
            ExposedAlviRel _Part = new ExposedAlviRel();
            // With no parent there is no ancestor to search, so the lookup returns null.
            Assert.Null(_Part.Local());

            Panel _Outer = new Panel();
            Panel _Inner = new Panel();
            Panel _Sibling = new Panel();
            PlaceHolder _OuterLocal = Placeholder(AlviRel.LOCAL_BREADCRUMB_ID, "");
            PlaceHolder _InnerLocal = Placeholder(AlviRel.LOCAL_BREADCRUMB_ID, "");
            PlaceHolder _Global = Placeholder(AlviRel.GLOBAL_BREADCRUMB_ID, "");
            _Outer.Controls.Add(_OuterLocal);
            _Outer.Controls.Add(_Global);
            _Outer.Controls.Add(_Inner);
            _Inner.Controls.Add(_Sibling);
            _Inner.Controls.Add(_Part);
            _Sibling.Controls.Add(_InnerLocal);

            // Inner, the part's parent, has no local placeholder among its direct children,
            // because the one under Sibling is a grandchild. The search therefore moves up to
            // Outer and finds OuterLocal.
            Assert.Same(_OuterLocal, _Part.Local());
            Assert.Same(_Global, _Part.Global());

            _Inner.Controls.Add(_InnerLocal);
            // Adding InnerLocal to Inner moves it out of Sibling, and the nearer ancestor now wins
            // over OuterLocal.
            Assert.Same(_InnerLocal, _Part.Local());

            _Outer.Controls.Remove(_Global);
            // With Global removed from Outer, no ancestor has a direct child with that ID.
            Assert.Null(_Part.Global());
        }

        [Fact]
        public void TransformedRootIsTheSiteCollectionsRoot()
        {
            try
            {
                foreach (string[] _Case in new[] { new[] { "http://localhost/default.aspx", "/" }, new[] { "http://localhost/sites/team/pages/default.aspx", "/sites/team/" } })
                {
                    // "/default.aspx" splits into two segments, so the stub gives the root "/".
                    // "/sites/team/pages/default.aspx" gives "/sites/team", which gets its slash
                    // back. The "&gt;" in the text is left untouched.
                    HttpContext.Current = new HttpContext(new HttpRequest("default.aspx", _Case[0], ""), new HttpResponse(TextWriter.Null));
                    Assert.Equal("<a href=\"" + _Case[1] + "a\">A</a> &gt; " + _Case[1] + "b", ArkContext.Instance.GetTransformedRoot("<a href=\"~/a\">A</a> &gt; ~/b"));
                }
            }
            finally
            {
                // Clears the context so that no later test sees this request.
                HttpContext.Current = null;
            }
        }

        [Fact]
        public void ValidateKeyRefusesMissingMalformedAndForgedKeys()
        {
            // Under Mono, appSettings take values set here once ASP.NET's configuration is in use, as
            // it is when the part is hosted.
            new HttpRequest("default.aspx", "http://localhost/default.aspx", "");
            // A missing value splits into one empty part, so the key is refused before any
            // signature check.
            Assert.False(LicenseManager.Instance.ValidateKey("ActiveBreadcrumbWebPart"));

            ConfigurationManager.AppSettings["Malformed"] = "2099-12-31:not a signature";
            // The date parses and hasn't passed, but the signature isn't Base64. The resulting
            // FormatException is caught, and the method returns false.
            Assert.False(LicenseManager.Instance.ValidateKey("Malformed"));

            using (RSA _Forger = RSA.Create())
            {
                // The signed text follows the "product:date" form, so only the signing key differs
                // from a genuine key. A fresh RSA key doesn't match the built-in modulus, so
                // verification fails.
                byte[] _Signature = _Forger.SignData(Encoding.UTF8.GetBytes("Forged:2099-12-31"), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                ConfigurationManager.AppSettings["Forged"] = "2099-12-31:" + System.Convert.ToBase64String(_Signature);
            }
            Assert.False(LicenseManager.Instance.ValidateKey("Forged"));
        }
    }
}
