<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%-- The views and the search of the directory named by the model; the link to create one when CanCreate. --%>
<% var url = Url.Content("~/streams/" + Model); %>
<p><% foreach (var view in Enum.GetNames(typeof(EntityListViewType))) { %><a href="<%= url %>?view=<%= view %>"><%: view %></a> <% } %>
<% if (ViewData["CanCreate"] as bool? == true) { %><a href="<%= Url.Content("~/streams/create" + ((string)Model).TrimEnd('s')) %>">Create</a><% } %></p>
<form method="get" action="<%= url %>"><input type="text" name="s" value="<%: Request["s"] %>" /> <input type="submit" value="Search" /></form>
