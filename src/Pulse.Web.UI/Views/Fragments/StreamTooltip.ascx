<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<% Account account = Model as Account; PageSummary page = Model as PageSummary; %>
<div class="tooltip" id="tooltip-<%: ViewData["uniqueId"] %>">
    <b><%: account != null ? account.DisplayName : page != null ? page.Name : "#" + ((ListSummary)Model).Name %></b><%: true.Equals(ViewData["IsCustomer"]) ? " (customer)" : "" %>
<% if ((bool)ViewData["CanView"]) { %>
    <a href="<%= Url.Content("~/streams/" + ((IHasFeed)Model).FeedId + "/activities") %>">Open</a> <%: (bool)ViewData["IsSubscribed"] ? "Following" : "Not following" %>
<% } else { %>
    <p>You have no access to this stream.</p>
<% } %>
</div>
