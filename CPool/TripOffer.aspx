<%@ Page Language="C#" MasterPageFile="~/CPoolMasterPage.Master" AutoEventWireup="true" CodeBehind="TripOffer.aspx.cs" Inherits="CPool.TripOffer" Title="Offer a ride" %>
<asp:Content ID="Content1" ContentPlaceHolderID="head" runat="server">
    <script type="text/javascript">
        function CloseWindow() { if (window.opener) window.close(); else history.back(); }
    </script>
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3><asp:Label ID="lblTripOffering" runat="server" Text="Offer a ride" /></h3>
    <asp:Label ID="lblHeadDate" runat="server" Text="Date: " /><asp:Label ID="lblToday" runat="server" />
    <asp:Label ID="lblHour" runat="server" Text=" Hour: " /><asp:Label ID="lblTime" runat="server" />
    <table>
        <tr>
            <td><asp:Label ID="lblDestinations" runat="server" Text="Destination" /></td>
            <td><asp:DropDownList ID="ddlDestinations" runat="server" />
                <asp:RangeValidator ID="vldDestinations" runat="server" ControlToValidate="ddlDestinations" Type="Integer"
                    MinimumValue="1" MaximumValue="2147483647" ErrorMessage="Please choose a destination" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="lblTimeLeaving" runat="server" Text="Leaving time" /></td>
            <td><asp:TextBox ID="txbTripTime" runat="server" MaxLength="5" />
                <asp:RequiredFieldValidator ID="vldTripTime" runat="server" ControlToValidate="txbTripTime" ErrorMessage="Please enter the leaving time" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="lblPickupLocation" runat="server" Text="Pickup point" /></td>
            <td><asp:DropDownList ID="ddlPickupLocation" runat="server" />
                <asp:RangeValidator ID="vldPickupLocation" runat="server" ControlToValidate="ddlPickupLocation" Type="Integer"
                    MinimumValue="1" MaximumValue="2147483647" ErrorMessage="Please choose a pickup point" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="lblFreeSeats" runat="server" Text="Free seats" /></td>
            <td><asp:TextBox ID="txbNumOfSeats" runat="server" MaxLength="2" />
                <asp:RequiredFieldValidator ID="vldFreeSeats" runat="server" ControlToValidate="txbNumOfSeats" ErrorMessage="Please enter the free seats" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="lblComment" runat="server" Text="Comment" /></td>
            <td><asp:TextBox ID="txbComment" runat="server" TextMode="MultiLine" /></td>
        </tr>
    </table>
    <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
    <asp:Button ID="btnCancel" runat="server" Text="Cancel" CausesValidation="false" OnClientClick="CloseWindow(); return false;" />
    <asp:Panel ID="pnlMyTripsLink" runat="server"><a href="MyTripsStatus.aspx?TripAction=1">My offers</a></asp:Panel>
    <p><asp:Label ID="lblMessage" runat="server" /></p>
</asp:Content>
