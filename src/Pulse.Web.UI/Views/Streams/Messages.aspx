<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Messages</h1>
    <% foreach (var conversation in (IEnumerable<Conversation>)ViewData["Conversations"]) { %>
        <p><a href="<%= Url.Content("~/streams/my/conversation?conversationId=" + conversation.Id) %>">Conversation with <%: string.Join(", ", conversation.With.Select(account => account.DisplayName)) %></a>
            (<%: conversation.UnreadMessages %> unread)</p>
    <% } %>
</asp:Content>
