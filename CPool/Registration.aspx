<%@ Page Language="C#" MasterPageFile="~/CPoolMasterPage.Master" AutoEventWireup="true" CodeBehind="Registration.aspx.cs" Inherits="CPool.Registration" Title="Registration" %>
<asp:Content ID="Content1" ContentPlaceHolderID="head" runat="server">
    <script type="text/javascript">
        function CloseWindow() { if (window.opener) window.close(); else history.back(); }
    </script>
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3>User details</h3>
    <table>
        <tr><td>Last name</td><td><asp:TextBox ID="txtLName" runat="server" /></td></tr>
        <tr><td>First name</td><td><asp:TextBox ID="txtFName" runat="server" /></td></tr>
        <tr><td>ID number</td><td><asp:TextBox ID="txtId" runat="server" /></td></tr>
        <tr><td>Cell phone</td><td><asp:TextBox ID="txtCPhone" runat="server" MaxLength="11" /></td></tr>
        <tr><td>Office phone</td><td><asp:TextBox ID="txtOffPhone" runat="server" MaxLength="10" /></td></tr>
        <tr><td>Picture</td><td><asp:Image ID="Image1" runat="server" AlternateText="No picture" /> <asp:LinkButton ID="LnkPicture" runat="server" Text="Picture" /></td></tr>
        <tr><td>E-mail</td><td><asp:TextBox ID="txtEAddress" runat="server" /></td></tr>
        <tr><td>Free seats</td><td><asp:TextBox ID="txtFreeChairs" runat="server" MaxLength="2" /></td></tr>
        <tr><td>Default destination</td><td><asp:DropDownList ID="ddlDefaultDest" runat="server" /></td></tr>
        <tr><td>Leaving from</td><td><asp:TextBox ID="txtTimeFrom" runat="server" MaxLength="5" /></td></tr>
        <tr><td>Leaving till</td><td><asp:TextBox ID="txtTimeTill" runat="server" MaxLength="5" /></td></tr>
        <tr><td>Password</td><td><asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></td></tr>
        <tr><td>Confirm password</td><td><asp:TextBox ID="txtConfirmPW" runat="server" TextMode="Password" /></td></tr>
    </table>
    <asp:Button ID="BtnSave" runat="server" Text="Save" OnClick="BtnSave_Click" />
    <asp:Button ID="BtnCancel" runat="server" Text="Cancel" OnClientClick="CloseWindow(); return false;" />
    <p><asp:Label ID="lblMessage" runat="server" /></p>
</asp:Content>
