<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SearchTrips.aspx.cs" Inherits="CPool.SearchTrips" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>SearchTrips</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
