<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<p><label>Embedding <select name="DomainSecurityProviderId"><option value="">Anywhere</option>
<% foreach (var provider in (IEnumerable<Pulse.DomainSecurityProviderDescription>)ViewData["DomainSecurityProviders"] ?? new Pulse.DomainSecurityProviderDescription[0]) { %>
    <option value="<%: provider.Id %>"<%= provider.Id.Equals(ViewData["DomainSecurityProviderId"]) ? " selected" : "" %>><%: provider is AllowedDomainsSecurityProviderDescription ? ((AllowedDomainsSecurityProviderDescription)provider).Domains : provider.GetType().Name %></option>
<% } %></select></label></p>
