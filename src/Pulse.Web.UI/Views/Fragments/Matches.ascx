<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.IEnumerable>" %>
<%-- Links to the found accounts, pages, tags and activities. --%>
<ul>
<% foreach (var item in Model) {
    Account account = item as Account; PageSummary page = item as PageSummary; ListSummary list = item as ListSummary; Activity activity = item as Activity;
    var url = activity != null ? "~/streams/" + activity.To.FeedId + "/activities/" + activity.Id : "~/streams/" + ((IHasFeed)item).FeedId + "/activities";
    var name = account != null ? account.DisplayName : page != null ? page.Name : list != null ? list.Name : activity is ShareFileActivity ? ((ShareFileActivity)activity).FileName : activity.Text; %>
    <li><a href="<%= Url.Content(url) %>"><%: name %></a></li>
<% } %>
</ul>
