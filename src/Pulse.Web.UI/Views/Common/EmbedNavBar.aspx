<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<%@ Import Namespace="Pulse.Web.UI.Resources" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>Pulse</title>
    <link rel="stylesheet" type="text/css" href="<%= Url.Content("~/common/sitecss") %>" />
</head>
<body>
    <ul class="nav">
        <li><a href="<%= Url.Content("~/streams/my/activities") %>" target="_top"><%= Strings.GoToMyFeed %></a></li>
        <li><a href="<%= Url.Content("~/streams/people") %>" target="_top"><%= Strings.People %></a></li>
        <li><a href="<%= Url.Content("~/streams/groups") %>" target="_top"><%= Strings.Groups %></a></li>
        <li><a href="<%= Url.Content("~/streams/tags") %>" target="_top"><%= Strings.Tags %></a></li>
        <li><a href="<%= Url.Content("~/streams/systems") %>" target="_top"><%= Strings.Systems %></a></li>
    </ul>
</body>
</html>
