<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Settings of <%: ((Account)ViewData["Account"]).DisplayName %></h1>
    <form method="post" action="<%= Url.Content("~/services/streams/" + ViewData["AccountId"] + "/settings") %>">
        <% Html.RenderPartial("DomainSecurity"); %>
        <p>Certificate: <%: ViewData["X509CertificateThumbprint"] ?? "none" %></p>
        <% Html.RenderPartial("AccessEditor"); %>
        <p><input type="submit" value="Save" /></p>
    </form>
</asp:Content>
