<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Settings of <%: ((PageSummary)ViewData["Page"]).Name %></h1>
    <form method="post" action="<%= Url.Content("~/services/streams/" + ((PageSummary)ViewData["Page"]).FeedId + "/settings") %>">
        <% if (ViewData["EmailPrefix"] != null) { %><p><label>E-mail <%: ViewData["EmailPrefix"] %><input type="text" name="EmailAddress" value="<%: ViewData["EmailAddress"] %>" /><%: ViewData["EmailSuffix"] %></label></p><% } %>
        <% if ((bool)ViewData["IsSystemFeed"]) { %><p>A feed of its system.</p><% } %>
        <p><label>Activities from <input type="text" name="FeedSource" value="<%: ViewData["FeedSource"] %>" /></label></p>
        <% Html.RenderPartial("AccessEditor"); %>
        <p><input type="submit" value="Save" /></p>
    </form>
</asp:Content>
