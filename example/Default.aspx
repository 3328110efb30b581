<%@ Page Language="C#" ValidateRequest="false" %>
<%@ Import Namespace="System.Reflection" %>
<%@ Import Namespace="Microsoft.SharePoint.WebPartPages" %>
<%@ Register TagPrefix="g" Namespace="GalvoRix" Assembly="GalvoRix" %>
<%@ Register TagPrefix="sp" Namespace="Microsoft.SharePoint.WebPartPages" Assembly="Microsoft.SharePoint" %>
<script runat="server">
    // Stands in for a SharePoint page: its breadcrumb placeholders, the part, and the part's
    // settings pane, whose applied settings are kept for every user as Storage.Shared asks.
    void Page_Init(object sender, EventArgs e)
    {
        foreach (PropertyInfo _Property in typeof(GalvoRix.AlviRel).GetProperties())
            if (_Property.IsDefined(typeof(WebPartStorageAttribute), false) && Application[_Property.Name] != null)
                _Property.SetValue(Part, Application[_Property.Name], null);

        Pane.SelectedWebPart = Part;
        ToolPart[] _ToolParts = Part.GetToolParts();
        for (int i = 0; i < _ToolParts.Length; i++)
        {
            _ToolParts[i].ID = "ToolPart" + i;
            Pane.Controls.Add(_ToolParts[i]);
        }
    }

    void Ok_Click(object sender, EventArgs e)
    {
        foreach (ToolPart _ToolPart in Pane.Controls)
            _ToolPart.ApplyChanges();

        foreach (PropertyInfo _Property in typeof(GalvoRix.AlviRel).GetProperties())
            if (_Property.IsDefined(typeof(WebPartStorageAttribute), false))
                Application[_Property.Name] = _Property.GetValue(Part, null);
    }
</script>
<html>
<head><title>Team site</title></head>
<body>
<form runat="server">
    <div><asp:PlaceHolder ID="PlaceHolderGlobalNavigation" runat="server"><a href="/">Home</a> | <a href="/sites/team/">Team</a></asp:PlaceHolder></div>
    <h1><asp:PlaceHolder ID="PlaceHolderTitleBreadcrumb" runat="server"><a href="/">Home</a> &gt; Team</asp:PlaceHolder></h1>
    <g:AlviRel ID="Part" runat="server" AdjustLocalBreadcrumb="true" NewLocalBreadcrumb="Adjusted page" NewGlobalBreadcrumb="Adjusted site" />
    <hr />
    <sp:ToolPane ID="Pane" runat="server" />
    <asp:Button ID="Ok" runat="server" Text="OK" OnClick="Ok_Click" />
</form>
</body>
</html>
