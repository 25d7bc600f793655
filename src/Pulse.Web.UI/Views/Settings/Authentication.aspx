<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="Pulse.Web.UI.HashViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <% var settings = (Pulse.Settings)ViewData["Settings"];
       var configured = settings.AuthenticationProviders ?? new List<Pulse.AuthenticationProviderDescription>();
       var properties = (Dictionary<Pulse.Web.UI.Controllers.AuthenticationProviderDescription, Pulse.Web.UI.Controllers.PropertyDescription[]>)ViewData["AuthenticationProviderProperties"]; %>
    <h1>Authentication</h1>
    <% if (Request["init"] == "true") { %><p>Step 3 of 3: choose how people sign in to Pulse.</p><% } %>
    <form method="post" action="<%= Url.Content("~/services/settings/authentication") %>">
    <% foreach (var type in (List<Pulse.Web.UI.Controllers.AuthenticationProviderDescription>)ViewData["AuthenticationProviderTypes"]) {
           var provider = configured.FirstOrDefault(x => x.GetType().FullName + ", " + x.GetType().Assembly.GetName().Name == type.Type);
           var values = provider == null ? new Newtonsoft.Json.Linq.JObject() : Newtonsoft.Json.Linq.JObject.FromObject(provider); %>
        <fieldset>
            <legend><label><input type="checkbox" name="Type" value="<%: type.Type %>" <%= provider != null || type.Required ? "checked=\"checked\" " : "" %><%= type.Required ? "disabled=\"disabled\"" : "" %> /> <%: type.Name %></label></legend>
            <% if (provider != null) { %><input type="hidden" name="<%: type.Type %>:Id" value="<%: provider.Id %>" /><% } %>
            <% foreach (var property in properties[type]) { %>
            <p><label><%: property.DisplayName %><%= property.Required ? " *" : "" %>
                <input type="<%= property.Protected ? "password" : "text" %>" name="<%: type.Type + ":" + property.Name %>" value="<%: values[property.Name] %>" /></label>
                <br /><small><%: property.Description %></small></p>
            <% } %>
        </fieldset>
    <% } %>
        <p><input type="submit" value="Save" /></p>
    </form>
</asp:Content>
