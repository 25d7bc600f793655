<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>Pulse</title>
    <link rel="stylesheet" type="text/css" href="<%= Url.Content("~/common/sitecss") %>" />
</head>
<body>
    <iframe src="<%: Url.Content("~/" + ViewData["Url"]) %>" style="width: 100%; height: 100%; border: 0;"></iframe>
</body>
</html>
