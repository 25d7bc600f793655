<%@ Page Language="C#" MasterPageFile="~/Views/Shared/ThreeColumn.master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1><%: ((PageSummary)ViewData["Page"]).Name %></h1>
    <% if (ViewData["ParentName"] != null) { %>
        <p>in <a href="<%= Url.Content("~/streams/" + ViewData["ParentStreamId"] + "/activities") %>"><%: ViewData["ParentName"] %></a></p>
    <% } %>
    <% if (ViewData["EmailAddress"] != null) { %><p><%: ViewData["EmailAddress"] %></p><% } %>
    <% Html.RenderAction("ActivitySet", "Fragments", new { streamId = ViewData["PostToStreamId"], view = ViewData["View"] ?? ActivityView.Personal, filter = ViewData["Filter"], viewId = ViewData["ViewId"] }); %>
</asp:Content>
