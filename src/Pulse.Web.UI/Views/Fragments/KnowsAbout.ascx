<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<IEnumerable<ListSummary>>" %>
<p class="knows-about">Knows about <% foreach (var list in Model) { %><a href="<%= Url.Content("~/streams/" + list.FeedId + "/activities") %>">#<%: list.Name %></a> <% } %></p>
