<%@ Control Language="C#" Inherits="Pulse.Web.UI.Views.Reports.MostLikedActivitiesReportResults" %>
<% Html.RenderPartial("Activities"); %>