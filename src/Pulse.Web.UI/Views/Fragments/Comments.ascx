<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<Pulse.TopLevelActivity>" %>
<% var comments = Pulse.Web.Backend.Current.Activities.Cache.ListChildren(Model.Id, Model is QuestionActivity ? "Answer" : "Comment");
   var shown = true.Equals(ViewData["ShowAll"]) ? comments : comments.Skip(Math.Max(0, comments.Count - 3)).ToList(); %>
<div class="comments">
<% if (shown.Count < comments.Count) { %><a href="<%= Url.Content("~/Fragments/comments?activityId=" + Model.Id + "&showAll=true&hideActivityDelete=" + ViewData["HideActivityDelete"]) %>">All <%= comments.Count %> comments</a><% } %>
<% foreach (var comment in shown) Html.RenderPartial(comment is AnswerActivity ? "Answer" : "Comment", comment); %>
</div>
