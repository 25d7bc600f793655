<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>Pulse</title></head>
<body>
    <% Html.RenderAction("ActivitySet", "Fragments", new { streamId = "my".Equals(ViewData["PostToStreamId"]) ? PulseContext.Current.FeedContext.MyFeed.FeedId : ViewData["PostToStreamId"] }); %>
</body>
</html>
