<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>About Pulse</h1>
    <p>Pulse <%: PulseConfiguration.Version %>: the streams of the people, groups, tags and systems of your organization.</p>
</asp:Content>
