<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="System.Web.Mvc.ViewPage" %>
<script runat="server">
    protected override void OnPreInit(EventArgs e) {
        if (Request["ajax"] == "true") MasterPageFile = "~/Views/Shared/HashFullWidth.master";
        base.OnPreInit(e);
    }
</script>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Administrator required</h1>
    <p>Only a Pulse administrator can do this.</p>
</asp:Content>
