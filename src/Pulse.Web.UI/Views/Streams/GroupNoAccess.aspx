<%@ Page Language="C#" MasterPageFile="~/Views/Shared/ThreeColumn.master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1><%: ((PageSummary)ViewData["Page"]).Name %></h1>
    <p>Only the members of this group can read it.</p>
</asp:Content>
<asp:Content ContentPlaceHolderID="LeftContent" runat="server"><% Html.RenderAction("MyNav", "Fragments"); %></asp:Content>
