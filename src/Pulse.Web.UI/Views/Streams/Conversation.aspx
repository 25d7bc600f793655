<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Conversation with <%: string.Join(", ", ((Conversation)ViewData["Conversation"]).With.Select(account => account.DisplayName)) %></h1>
    <% foreach (var message in (IEnumerable<Pulse.Backend.DirectMessage>)ViewData["Messages"]) { %>
        <p><b><%: message.PostedBy.DisplayName %></b> <%: message.Text %> <%: message.PostedUtc.ToString("u") %></p>
    <% } %>
</asp:Content>
