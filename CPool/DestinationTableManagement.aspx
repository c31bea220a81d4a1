<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DestinationTableManagement.aspx.cs" Inherits="CPool.DestinationTableManagement" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>DestinationTableManagement</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
