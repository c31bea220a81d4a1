<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Controls.aspx.cs" Inherits="Libraries.Controls" %>
<%@ Register TagPrefix="nv" Namespace="NorroVel" Assembly="NorroVel" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>NorroVel example</title>
</head>
<body>
    <form id="form1" runat="server">
        <h3>GridViewEx (ShowWhenEmpty) and ComplexBoundField</h3>
        <nv:GridViewEx ID="gvEmpty" runat="server" AutoGenerateColumns="false" ShowWhenEmpty="true" ShowFooter="true"
            EmptyDataText="No rides today" OnRowDataBound="gvEmpty_RowDataBound">
            <Columns>
                <asp:BoundField DataField="Model" HeaderText="Car" />
                <nv:ComplexBoundField DataField="Owner.Name" HeaderText="Owner" />
            </Columns>
        </nv:GridViewEx>
        <nv:GridViewEx ID="gvCars" runat="server" AutoGenerateColumns="false" ShowWhenEmpty="true">
            <Columns>
                <asp:BoundField DataField="Model" HeaderText="Car" />
                <nv:ComplexBoundField DataField="Owner.Name" HeaderText="Owner" />
            </Columns>
        </nv:GridViewEx>

        <h3>WorkCal</h3>
        <nv:WorkCal ID="calMonth" runat="server" OnCalendarDayClick="calMonth_CalendarDayClick" OnWorkDayCreated="calMonth_WorkDayCreated" />
        Clicked day: <asp:Label ID="lblDay" runat="server" />

        <h3>DatePicker and MaskedTextBox</h3>
        Date <nv:MaskedTextBox ID="txtDate" runat="server" MaskType="ShortDate" Src="/Script/DateTimeMask.js" />
        <nv:DatePicker ID="dpDate" runat="server" DateControl="txtDate" ShowTarget="Inline" />
        Time <nv:MaskedTextBox ID="txtTime" runat="server" MaskType="Time" Src="/Script/DateTimeMask.js" OnPreRender="txtTime_PreRender" />
        <asp:Button ID="btnDate" runat="server" Text="Read the date" OnClick="btnDate_Click" />
        <asp:Label ID="lblDate" runat="server" />

        <h3>Treeview</h3>
        <nv:Treeview ID="tvRoutes" runat="server" OnNodeClicked="tvRoutes_NodeClicked" OnSelectedNodeChanged="tvRoutes_SelectedNodeChanged" ExpandDepth="0" />
        Node: <asp:Label ID="lblNode" runat="server" />

        <h3>Valdenex</h3>
        <nv:Valdenex ID="txtValdenex" runat="server" />
        HTC folder: <asp:Label ID="lblHtcFolder" runat="server" />
    </form>
</body>
</html>
