<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<Pulse.Activity>" %>
<div class="photo" data-navigating="<%: ViewData["IsNavigating"] %>"><% Html.RenderPartial("ImageDisplay", Model); %></div>
