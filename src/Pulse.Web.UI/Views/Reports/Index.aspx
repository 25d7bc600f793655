<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="Pulse.Web.UI.HashViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Reports</h1>
    <ul>
        <li><a href="<%= Url.Action("UserCount") %>">User count</a></li>
        <li><a href="<%= Url.Action("OverallActivity") %>">Overall activity</a></li>
        <li><a href="<%= Url.Action("AccountActivity") %>">Account activity</a></li>
        <li><a href="<%= Url.Action("MostActiveAccounts") %>">Most active people</a></li>
        <li><a href="<%= Url.Action("MostActiveGroups") %>">Most active groups</a></li>
        <li><a href="<%= Url.Action("MostFollowedAccounts") %>">Most followed people</a></li>
        <li><a href="<%= Url.Action("MostLikedAccounts") %>">Most liked people</a></li>
        <li><a href="<%= Url.Action("MostCommentedAccounts") %>">Most commented people</a></li>
        <li><a href="<%= Url.Action("MostLikedActivities") %>">Most liked activities</a></li>
        <li><a href="<%= Url.Action("MostCommentedActivities") %>">Most commented activities</a></li>
        <li><a href="<%= Url.Action("MostLikedFileShares") %>">Most liked file shares</a></li>
        <li><a href="<%= Url.Action("MostCommentedFileShares") %>">Most commented file shares</a></li>
        <li><a href="<%= Url.Action("MostLikedImageShares") %>">Most liked image shares</a></li>
        <li><a href="<%= Url.Action("MostCommentedImageShares") %>">Most commented image shares</a></li>
        <li><a href="<%= Url.Action("MostLikedLinkShares") %>">Most liked link shares</a></li>
        <li><a href="<%= Url.Action("MostCommentedLinkShares") %>">Most commented link shares</a></li>
        <li><a href="<%= Url.Action("TrendingWords") %>">Trending words</a></li>
        <li><a href="<%= Url.Action("StorageUsage") %>">Storage usage</a></li>
    </ul>
</asp:Content>
