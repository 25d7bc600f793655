<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Developers.master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="HelpContent" runat="server">
    <h1>Pulse for developers</h1>
    <p>Applications talk to Pulse through its REST services under <code><%= Url.Content("~/services/") %></code>,
    and receive live updates through the chat connection at <code><%= Url.Content("~/chat") %></code> (SignalR).</p>
</asp:Content>
