<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<Pulse.TopLevelActivity>" %>
<% var shares = Pulse.Web.Backend.Current.Activities.Cache.ListChildren(Model.Id, "Share"); %>
<% if (shares.Count > 0) { %><span class="shares">Shared by <%: string.Join(", ", shares.Select(share => share.PostedBy.DisplayName)) %></span><% } %>
