<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="Pulse.Web.UI.HashViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Users not imported</h1>
    <p class="error"><%: Request["e"] %></p>
    <p><a href="<%= Url.Content("~/Settings/UserAdministration") %>">Back to the users</a></p>
</asp:Content>
