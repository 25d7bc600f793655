<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="Pulse.Web.UI.HashViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>File sources</h1>
    <p>File sources are the document stores from which people can share files.</p>
    <form method="post" action="<%= Url.Content("~/services/filesources") %>">
        <p><label>Name <input type="text" name="Name" /></label></p>
        <p><label>Address <input type="text" name="Url" /></label></p>
        <p><input type="submit" value="Create" /></p>
    </form>
</asp:Content>
