<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<Pulse.TopLevelActivity>" %>
<ul class="likes">
<% foreach (var like in Pulse.Web.Backend.Current.Activities.Cache.ListChildren(Model.Id, "Like")) { %>
    <li><a href="<%= Url.Content("~/streams/" + like.PostedBy.FeedId + "/activities") %>"><%: like.PostedBy.DisplayName %></a></li>
<% } %>
</ul>
