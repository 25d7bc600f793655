<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Whom I follow</h1>
    <% Html.RenderAction("Following", "Fragments", new { streamId = PulseContext.Current.FeedContext.MyFeed.FeedId }); %>
</asp:Content>
