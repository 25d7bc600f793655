<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<% int page = (int)ViewData["CurrentPage"], total = (int)ViewData["RowsTotal"];
   var url = Url.Content("~/streams/" + Model + "?view=" + (Request["view"] ?? "new") + "&s=" + Url.Encode(Request["s"]) + "&pagenum="); %>
<p><%: total %> in all.
<% if (page > 0) { %><a href="<%: url + (page - 1) %>">Previous</a><% } %>
<% if ((page + 1) * 10 < total) { %><a href="<%: url + (page + 1) %>">Next</a><% } %></p>
