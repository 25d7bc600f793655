<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<Pulse.Activity>" %>
<div class="comment"><b><%: Model.PostedBy.DisplayName %></b> <%: Model.Text %> <% Html.RenderAction("RelativeTime", "Fragments", new { timeUtc = Model.PostedUtc }); %>
<% if (!true.Equals(ViewData["HideActivityDelete"]) && Model.PostedBy.Id == PulseContext.Current.SecurityContext.Account.Id) { %><a class="delete" data-activity-id="<%= Model.Id %>">Delete</a><% } %></div>
