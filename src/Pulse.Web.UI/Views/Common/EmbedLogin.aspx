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
    <%-- The login page cannot show inside a frame: it opens in the top window. --%>
    <p><a href="<%= Url.Content("~/Login") %>" target="_top"><%= Strings.Login %></a></p>
</body>
</html>
