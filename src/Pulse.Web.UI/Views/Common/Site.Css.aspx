<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" ContentType="text/css" %>
body { margin: 0; font-family: Arial, Helvetica, sans-serif; font-size: 14px; color: #222; }
a { color: #1a5fb4; }
#header { padding: 8px 16px; background: #2d3e50; color: #fff; }
#header a { color: #fff; font-weight: bold; font-size: 18px; text-decoration: none; }
#content, #main, .subheading, .top, .main { padding: 8px 16px; }
.columns { display: flex; }
.column { padding: 8px 16px; }
.column.left, .column.right { flex: 0 0 220px; }
.column.main { flex: 1; }
h1 { font-size: 20px; }
