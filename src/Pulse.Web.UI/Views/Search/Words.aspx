<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <% var text = (string)ViewData["SearchText"]; %>
    <h1>Search: <%: text %></h1>
    <a href="<%= Url.Content("~/Search/WordsRss?p=" + Url.Encode(text)) %>">RSS</a>
    <% if (text != null && text.Length > 1) Html.RenderPartial("~/Views/Fragments/ActivitySet.ascx", Pulse.Web.Backend.Current.Activities.Cache.FindActivities(PulseContext.Current.SecurityContext.Account, text)); %>
</asp:Content>
