<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="Pulse.Web.UI.HashViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Users</h1>
    <h2>Import users</h2>
    <p>A CSV file whose first line names the columns DisplayName, EmailAddress and UserName (the built-in login),
    and one user on each other line. Users whose UserName exists are updated.</p>
    <form method="post" action="<%= Url.Content("~/Settings/UserDataImport") %>" enctype="multipart/form-data">
        <p><input type="file" name="userData" /></p>
        <p><label><input type="checkbox" name="chkSendInvite" /> Send an invitation to each new user</label></p>
        <p><label>Message of the invitation<br /><textarea name="txtMessage" rows="4" cols="60"></textarea></label></p>
        <p><input type="submit" value="Import" /></p>
    </form>
</asp:Content>
