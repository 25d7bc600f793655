<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<% Html.RenderPartial("Dates"); %>
<table><tr><th>Posted by</th><th>Text</th><th></th><th>Likes</th><th>Comments</th></tr><% foreach (TopLevelActivity row in (List<Activity>)Model) { var file = row as ShareFileActivity; var link = row as ShareLinkActivity; %>
<tr><td><%: row.PostedBy.DisplayName %></td><td><%: row.Text %></td><td><%: file != null ? file.FileName : link != null ? link.LinkUrl : "" %></td><td><%: row.TotalLikes %></td><td><%: row.TotalComments %></td></tr><% } %></table>
