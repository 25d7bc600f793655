<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<ul class="crm-fields"></ul>
