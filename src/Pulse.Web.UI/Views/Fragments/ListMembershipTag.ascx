<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<ListSummary>" %>
<p class="tag"><a href="<%= Url.Content("~/streams/" + Model.FeedId + "/activities") %>">#<%: Model.Name %></a> <% Html.RenderAction("ListSubscription", new { list = Model }); %></p>
