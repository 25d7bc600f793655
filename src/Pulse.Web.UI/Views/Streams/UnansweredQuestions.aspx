<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Unanswered questions</h1>
    <p><a href="<%= Url.Content("~/streams/askquestion") %>">Ask a question</a></p>
</asp:Content>
