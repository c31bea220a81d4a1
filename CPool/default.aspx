<%@ Page Language="C#" MasterPageFile="~/CPoolMasterPage.Master" AutoEventWireup="true" CodeBehind="default.aspx.cs" Inherits="CPool.Default" Title="CPool" %>
<asp:Content ID="Content2" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Welcome to CPool</h2>
    <p>Offer a ride, apply for one, and see the trips that match yours.</p>
</asp:Content>
