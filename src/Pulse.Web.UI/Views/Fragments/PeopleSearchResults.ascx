<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<% var stats = (Dictionary<Guid, FollowerStats>)ViewData["FollowerStats"]; %>
<ul>
<% foreach (var account in (List<UserAccount>)Model) { %>
    <li><a href="<%= Url.Content("~/streams/" + account.FeedId + "/activities") %>"><%: account.DisplayName %></a><%= ((List<Guid>)ViewData["CustomerIds"]).Contains(account.Id) ? " (customer)" : "" %>:
        <%: stats[account.Id].Updates %> updates, <%: stats[account.Id].Followers %> followers, <%: stats[account.Id].Following %> following</li>
<% } %>
</ul>
<% Html.RenderPartial("Pager", "people"); %>
