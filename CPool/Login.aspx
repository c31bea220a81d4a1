<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Login.aspx.cs" Inherits="CPool.Login" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Login</title>
</head>
<body>
    <form id="form1" runat="server">
        <h2>CPool</h2>
        <table>
            <tr><td>ID number:</td><td><asp:TextBox ID="txtUserName" runat="server" OnTextChanged="txtUserName_TextChanged" /></td></tr>
            <tr><td>Password:</td><td><asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></td></tr>
            <tr>
                <td></td>
                <td>
                    <asp:Button ID="btnConfirm" runat="server" Text="Login" OnClick="btnConfirm_Click" />
                    <asp:Button ID="btnRegistration" runat="server" Text="Registration" CausesValidation="false"
                        OnClientClick="window.open('Registration.aspx?UserId=', 'Registration', 'width=600,height=600'); return false;" />
                </td>
            </tr>
        </table>
        <asp:Label ID="lblError" runat="server" ForeColor="Red" />
    </form>
</body>
</html>
