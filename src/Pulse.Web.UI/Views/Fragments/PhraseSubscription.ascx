<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<% var subscribed = (bool)ViewData["IsSubscribed"]; %>
<form class="subscription" method="post" action="<%= Url.Content("~/services/searchsubscriptions") %>">
    <input type="hidden" name="Phrase" value="<%: ViewData["Phrase"] %>" /><input type="hidden" name="Subscribe" value="<%= !subscribed %>" />
    <input type="submit" value="<%: (subscribed ? "Unfollow \"" : "Follow \"") + ViewData["Phrase"] + "\"" %>" />
</form>
<% Html.RenderAction("ListMembershipTag", new { listName = ViewData["Phrase"] }); %>
<% Html.RenderAction("ListMembershipForPhrase", new { phrase = ViewData["Phrase"] }); %>
