<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage<System.Web.Mvc.HandleErrorInfo>" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>Error - Pulse</title>
    <link rel="stylesheet" type="text/css" href="<%= Url.Content("~/common/sitecss") %>" />
</head>
<body>
    <div id="header"><a href="<%= Url.Content("~/") %>">Pulse</a></div>
    <div id="main">
        <h1>An error has occurred</h1>
        <p>Sorry, an error occurred while processing your request.</p>
    </div>
</body>
</html>
