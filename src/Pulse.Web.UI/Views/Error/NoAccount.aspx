<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="System.Web.Mvc.ViewPage" %>
<script runat="server">
    protected override void OnPreInit(EventArgs e) {
        if (Request["ajax"] == "true") MasterPageFile = "~/Views/Shared/HashFullWidth.master";
        base.OnPreInit(e);
    }
</script>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>No account</h1>
    <p>You do not have a Pulse account.</p>
</asp:Content>
