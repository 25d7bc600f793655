<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="System.Web.Mvc.ViewPage" %>
<%@ Import Namespace="Pulse.Web.UI.Resources" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1><%= Html.Encode(ViewData["AppName"]) %></h1>
    <p><%= Html.Encode(ViewData["AppName"]) %> asks to use Pulse for you.</p>
    <p>
        <a href="<%= Html.Encode(Request.Url.PathAndQuery + "&result=allow") %>"><%= Strings.Allow %></a>
        <a href="<%= Html.Encode(Request.Url.PathAndQuery + "&result=deny") %>"><%= Strings.Decline %></a>
    </p>
</asp:Content>
