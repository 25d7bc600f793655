<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>My followers</h1>
    <% Html.RenderAction("Followers", "Fragments", new { feedId = PulseContext.Current.FeedContext.MyFeed.FeedId }); %>
</asp:Content>
