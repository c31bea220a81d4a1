<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="TripsTable.aspx.cs" Inherits="CPool.TripsTable" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Trips</title>
</head>
<body>
    <form id="form1" runat="server">
        <h3>Today's offers</h3>
        <asp:GridView ID="gvTrips" runat="server" AutoGenerateColumns="true" EmptyDataText="No trips were found"
            OnSelectedIndexChanged="GridView1_SelectedIndexChanged" />
        <p><a href="default.aspx">Back</a></p>
    </form>
</body>
</html>
