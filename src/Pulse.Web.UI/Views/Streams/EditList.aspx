<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Settings of #<%: ((ListSummary)ViewData["List"]).Name %></h1>
    <form method="post" action="<%= Url.Content("~/services/streams/" + ((ListSummary)ViewData["List"]).FeedId + "/settings") %>">
        <% var parent = (ListSummary)ViewData["ParentList"]; %>
        <p><label>In <input type="text" name="Parent" value="<%: parent == null ? "" : parent.Name %>" /></label></p>
        <p>Tags in it: <% foreach (var child in (IEnumerable<ListSummary>)ViewData["ChildLists"]) { %><a href="<%= Url.Content("~/streams/" + child.FeedId + "/activities") %>">#<%: child.Name %></a> <% } %></p>
        <% Html.RenderPartial("AccessEditor"); %>
        <p><input type="submit" value="Save" /></p>
    </form>
</asp:Content>
