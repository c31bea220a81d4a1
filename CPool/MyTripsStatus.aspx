<%@ Page Language="C#" MasterPageFile="~/CPoolMasterPage.Master" AutoEventWireup="true" CodeBehind="MyTripsStatus.aspx.cs" Inherits="CPool.MyTripsStatus" Title="My trips status" %>
<asp:Content ID="Content1" ContentPlaceHolderID="head" runat="server">
    <script type="text/javascript">
        // A match of my offer is an apply, a match of my apply is an offer.
        function OpenTripWindow(tripAction, tripId) {
            var page = tripAction == 1 ? 'TripApplying.aspx' : 'TripOffer.aspx';
            window.open(page + '?TripID=' + tripId, 'Trip', 'width=600,height=500');
        }
        function OpenUserWindow(userId) {
            window.open('Registration.aspx?UserId=' + userId, 'User', 'width=600,height=600');
        }
    </script>
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3><asp:Label ID="lblTripOffering" runat="server" Text="My trips status" /></h3>
    <asp:Label ID="lblHeadDate" runat="server" Text="Date: " /><asp:Label ID="lblToday" runat="server" />
    <asp:Label ID="lblHour" runat="server" Text=" Hour: " /><asp:Label ID="lblTime" runat="server" />
    <p>
        <asp:Button ID="btnOffers" runat="server" Text="My offers" OnClick="btnOffers_Click" />
        <asp:Button ID="btnApplies" runat="server" Text="My applies" OnClick="btnApplies_Click" />
    </p>
    <table>
        <tr><td><h4><asp:Label ID="lblUpperTitle" runat="server" /></h4></td></tr>
        <tr>
            <td id="tdTrips" runat="server" style="display: none">
                <asp:GridView ID="gvTrips" runat="server" AutoGenerateColumns="false">
                    <Columns>
                        <asp:TemplateField HeaderText="Destination">
                            <ItemTemplate>
                                <asp:LinkButton ID="lnbDestinaion" runat="server" Text='<%# Eval("TripTeurDestinishion") %>' OnClick="lnbDestinaion_Click" />
                            </ItemTemplate>
                        </asp:TemplateField>
                        <asp:BoundField DataField="TripTimeSpanFrom" HeaderText="Leaving" />
                        <asp:BoundField DataField="TripTimeSpanFrom" HeaderText="From" />
                        <asp:BoundField DataField="TripTimeSpanTill" HeaderText="Till" />
                        <asp:BoundField DataField="TripTeurPickupLocation" HeaderText="Pickup point" />
                        <asp:BoundField DataField="TripPlacesAvailable" HeaderText="Free seats" />
                        <asp:BoundField DataField="TripTeurStatus" HeaderText="Status" />
                        <asp:TemplateField>
                            <ItemTemplate>
                                <asp:LinkButton ID="lnbDelete" runat="server" Text="Delete" OnClick="lnbDelete_Click" />
                            </ItemTemplate>
                        </asp:TemplateField>
                    </Columns>
                </asp:GridView>
            </td>
        </tr>
        <tr><td><asp:Label ID="lblMessage" runat="server" ForeColor="Red" /></td></tr>
        <tr><td id="tdTitleMatch" runat="server" style="display: none"><h4><asp:Label ID="lblLowerTitle" runat="server" /></h4></td></tr>
        <tr>
            <td id="tdMatch" runat="server" style="display: none">
                <asp:GridView ID="gvMatch" runat="server" AutoGenerateColumns="false" OnRowDataBound="gvMatch_RowDataBound">
                    <SelectedRowStyle BackColor="LightGreen" />
                    <Columns>
                        <asp:TemplateField HeaderText="Join">
                            <ItemTemplate>
                                <asp:CheckBox ID="cbxJoin" runat="server" AutoPostBack="true" OnCheckedChanged="cbxJoin_CheckedChanged" />
                            </ItemTemplate>
                        </asp:TemplateField>
                        <asp:TemplateField HeaderText="Name">
                            <ItemTemplate>
                                <asp:LinkButton ID="lnbPersonName" runat="server" Text='<%# Eval("PersonName") %>' />
                            </ItemTemplate>
                        </asp:TemplateField>
                        <asp:TemplateField HeaderText="Destination">
                            <ItemTemplate>
                                <asp:LinkButton ID="lnbDestination" runat="server" Text='<%# Eval("TeurDestination") %>' />
                            </ItemTemplate>
                        </asp:TemplateField>
                        <asp:BoundField DataField="TripTimeSpanFrom" HeaderText="Leaving" />
                        <asp:BoundField DataField="TripTimeSpanFrom" HeaderText="From" />
                        <asp:BoundField DataField="TripTimeSpanTill" HeaderText="Till" />
                        <asp:BoundField DataField="TripPlaceAvailable" HeaderText="Free seats" />
                        <asp:BoundField DataField="TripTeurStatus" HeaderText="Status" />
                    </Columns>
                </asp:GridView>
            </td>
        </tr>
    </table>
</asp:Content>
