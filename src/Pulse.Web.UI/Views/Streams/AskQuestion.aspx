<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Ask a question</h1>
    <form method="post" action="<%= Url.Content("~/services/questions") %>">
        <p><textarea name="Text"></textarea></p>
        <p><input type="submit" value="Ask" /></p>
    </form>
</asp:Content>
