<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<List<ListSummary>>" %>
<div class="list-membership">
    <h3><%: ViewData["Phrase"] == null ? "Tags" : "Tags following \"" + ViewData["Phrase"] + "\"" %></h3>
<% if (ViewData["ListTrees"] != null) { Html.RenderPartial("ChromelessListMembership"); } else { %>
    <% foreach (var list in Model) { %><a href="<%= Url.Content("~/streams/" + list.FeedId + "/activities") %>">#<%: list.Name %></a> <% } %>
<% } %>
<% if (true.Equals(ViewData["CanEditMembership"])) { %>
    <form method="post" action="<%= Url.Content("~/services/listmembership") %>">
        <input type="hidden" name="FeedId" value="<%: ViewData["FeedId"] %>" /><input type="text" name="Tag" /> <input type="submit" value="Add tag" />
    </form>
<% } %>
</div>
