<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="Pulse.Web.UI.HashViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <% var settings = (Pulse.Settings)ViewData["Settings"];
       var configured = settings.DomainSecurityProviders ?? new List<Pulse.DomainSecurityProviderDescription>();
       var properties = (Dictionary<Pulse.Web.UI.Controllers.DomainSecurityProviderDescription, Pulse.Web.UI.Controllers.PropertyDescription[]>)ViewData["DomainSecurityProviderProperties"]; %>
    <h1>Embed security</h1>
    <p>Domain security providers decide which sites may embed the streams of a system.</p>
    <% foreach (var type in (List<Pulse.Web.UI.Controllers.DomainSecurityProviderDescription>)ViewData["DomainSecurityProviderTypes"]) { %>
    <h2><%: type.Name %></h2>
    <% foreach (var provider in configured.Where(x => x.GetType().FullName + ", " + x.GetType().Assembly.GetName().Name == type.Type).Concat(new Pulse.DomainSecurityProviderDescription[] { null })) {
           var values = provider == null ? new Newtonsoft.Json.Linq.JObject() : Newtonsoft.Json.Linq.JObject.FromObject(provider); %>
    <form method="post" action="<%= Url.Content("~/services/settings/embedsecurity") %>">
        <input type="hidden" name="Type" value="<%: type.Type %>" />
        <% if (provider != null) { %><input type="hidden" name="Id" value="<%: provider.Id %>" /><% } %>
        <% foreach (var property in properties[type]) { %>
        <p><label><%: property.DisplayName %><%= property.Required ? " *" : "" %>
            <input type="<%= property.Protected ? "password" : "text" %>" name="<%: property.Name %>" value="<%: values[property.Name] %>" /></label>
            <br /><small><%: property.Description %></small></p>
        <% } %>
        <p><input type="submit" value="<%= provider == null ? "Add" : "Save" %>" /></p>
    </form>
    <% } %>
    <% } %>
</asp:Content>
