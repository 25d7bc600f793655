<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>Pulse</title></head>
<body>
    <% Html.RenderPartial("ActivityList"); %>
</body>
</html>
