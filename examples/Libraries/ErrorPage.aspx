<%@ Page Language="C#" AutoEventWireup="true" Inherits="Libraries.ErrorPage" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>Error</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
