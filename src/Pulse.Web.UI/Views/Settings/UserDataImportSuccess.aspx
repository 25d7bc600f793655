<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="Pulse.Web.UI.HashViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Users imported</h1>
    <p>The users of your file were imported.</p>
    <p><a href="<%= Url.Content("~/Settings/UserAdministration") %>">Back to the users</a></p>
</asp:Content>
