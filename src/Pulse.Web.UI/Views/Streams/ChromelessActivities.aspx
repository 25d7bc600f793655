<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>Pulse</title></head>
<body>
    <h1><%: ViewData["Account"] != null ? ((Account)ViewData["Account"]).DisplayName : ViewData["Page"] != null ? ((PageSummary)ViewData["Page"]).Name : ViewData["List"] != null ? ((ListSummary)ViewData["List"]).Name : "My stream" %></h1>
    <% Html.RenderAction("ActivitySet", "Fragments", new { streamId = ViewData["PostToStreamId"], view = ViewData["View"] ?? ActivityView.Personal, filter = ViewData["Filter"], viewId = ViewData["ViewId"] }); %>
</body>
</html>
