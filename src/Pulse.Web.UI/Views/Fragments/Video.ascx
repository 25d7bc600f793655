<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<div class="video" data-status="<%= ViewData["ProcessingStatus"] %>">
<% if ((string)ViewData["ProcessingStatusText"] != "") { %><p><%: ViewData["ProcessingStatusText"] %></p>
<% } else if ((string)ViewData["ThumbImageUrl"] != "") { %><a href="<%= Url.Content("~/Fragments/video?postedBy=" + ViewData["PostedBy"] + "&activityId=" + ViewData["ActivityId"] + "&videoId=" + ViewData["VideoId"] + "&streamId=" + ViewData["StreamId"] + "&loadVideo=true") %>"><img src="<%: ViewData["ThumbImageUrl"] %>" alt="" /></a>
<% } else { %><video src="<%: ViewData["VideoUrl"] %>" controls<%= true.Equals(ViewData["EnableAutoPlay"]) ? " autoplay" : "" %>></video><% } %>
</div>
