<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="Libraries.Default" Trace="true" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>BraneTec and RalbeNia example</title>
</head>
<body>
    <form id="form1" runat="server">
        <h3>Error page (BasePage, BaseErrorPage, ErrorContainer)</h3>
        <asp:Button ID="btnSqlError" runat="server" Text="Call a missing procedure" OnClick="btnSqlError_Click" />
        <asp:Button ID="btnArgumentError" runat="server" Text="Throw an ArgumentException" OnClick="btnArgumentError_Click" />
        <asp:Button ID="btnOtherError" runat="server" Text="Throw an untranslated exception" OnClick="btnOtherError_Click" />
        <br />ID <asp:TextBox ID="txtSignIn" runat="server" Text="1000" />
        <asp:Button ID="btnSignIn" runat="server" Text="Sign in" OnClick="btnSignIn_Click" />
        <asp:Label ID="lblSignIn" runat="server" />

        <h3>Mail (BaseMail)</h3>
        Name <asp:TextBox ID="txtName" runat="server" Text="Dana" />
        From <asp:TextBox ID="txtFrom" runat="server" Text="dana@example.com" />
        To <asp:TextBox ID="txtTo" runat="server" Text="avi@example.com" />
        Destination <asp:TextBox ID="txtDestination" runat="server" Text="Haifa" />
        <asp:Button ID="btnSendMail" runat="server" Text="Send" OnClick="btnSendMail_Click" />
        <asp:Label ID="lblMail" runat="server" />

        <h3>SOAP (BaseProxy)</h3>
        <asp:Button ID="btnCallService" runat="server" Text="Call the web service" OnClick="btnCallService_Click" />
        <asp:Label ID="lblService" runat="server" />

        <h3>Entities and data access (BaseEntity, BaseDal)</h3>
        <asp:Button ID="btnRunDal" runat="server" Text="Run" OnClick="btnRunDal_Click" />
        <pre><asp:Literal ID="litResults" runat="server" /></pre>
    </form>
</body>
</html>
