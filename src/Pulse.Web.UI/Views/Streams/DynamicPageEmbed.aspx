<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<!DOCTYPE html>
<% var embed = Url.Content("~/embed?url=" + Url.Encode(Request["url"]) + "&externalKey=" + Url.Encode(Request["externalKey"])); %>
<html>
<head><meta charset="utf-8" /><title>Pulse</title><meta http-equiv="refresh" content="0;url=<%= embed %>" /></head>
<body><a href="<%= embed %>"><%: Request["title"] ?? Request["url"] %></a></body>
</html>
