<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<form method="post" action="<%: Url.Content("~/services/activities/" + Request["activityId"] + "/shares") %>">
    <input name="to" placeholder="Stream" /> <textarea name="text"></textarea> <input type="submit" value="Share" />
</form>
