<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="Pulse.Web.UI.HashViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Entity types</h1>
    <p>Entity types are the kinds of groups that systems create, besides people, groups and tags.</p>
    <form method="post" action="<%= Url.Content("~/services/entitytypes") %>">
        <p><label>Name <input type="text" name="Name" /></label></p>
        <p><input type="submit" value="Create" /></p>
    </form>
</asp:Content>
