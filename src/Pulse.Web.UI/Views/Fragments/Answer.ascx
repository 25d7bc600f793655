<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<Pulse.AnswerActivity>" %>
<% Html.RenderPartial("Comment", Model); %>
