<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<IFeed>" %>
<% bool subscribed = (bool)ViewData["IsSubscribed"], isGroup = (bool)ViewData["IsGroup"]; %>
<form class="subscription" method="post" action="<%= Url.Content("~/services/subscriptions/" + Model.FeedId) %>">
    <input type="hidden" name="Subscribe" value="<%= !subscribed %>" />
    <input type="submit" value="<%: (subscribed ? (isGroup ? "Leave " : "Unfollow ") : (isGroup ? "Join " : "Follow ")) + Model.Name %>" />
</form>
