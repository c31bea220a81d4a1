<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="TablesManagement.aspx.cs" Inherits="CPool.TablesManagement" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>TablesManagement</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
