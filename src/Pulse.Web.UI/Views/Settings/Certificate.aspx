<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="Pulse.Web.UI.HashViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Certificate</h1>
    <% if (ViewData["X509CertificateThumbprint"] != null) { %>
    <p>The site's root certificate has the thumbprint <code><%: ViewData["X509CertificateThumbprint"] %></code>.</p>
    <% } else { %>
    <p>The site has no root certificate.</p>
    <% } %>
</asp:Content>
