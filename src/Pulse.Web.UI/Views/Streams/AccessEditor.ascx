<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%-- The rows of AllowedPrincipals with their levels among AllowedAccessLevels, and a new row at DefaultAccessLevel. --%>
<h3>Access</h3>
<% foreach (var access in ((Nordetra.Security.Access)ViewData["AllowedPrincipals"]).PrincipalAccess.Concat(new Nordetra.Security.PrincipalAccess[] { null })) { %>
<p><% if (access == null) { %><input type="text" name="Principal" placeholder="Add a person or group" /><% } else { %>
    <input type="hidden" name="Principal" value="<%: access.Principal.Id %>" /><%: access.Principal is Pulse.Group ? ((Pulse.Group)access.Principal).Name : ((Account)access.Principal).DisplayName %><% } %>
    <select name="AccessLevel"><% foreach (var level in (AccessLevel[])ViewData["AllowedAccessLevels"]) { %>
        <option<%= level.Equals(access == null ? ViewData["DefaultAccessLevel"] : access.AccessLevel) ? " selected" : "" %>><%: level %></option><% } %></select></p>
<% } %>
