/*
 * Lists the signed-in user's trips for the chosen mode (offering or applying) in an upper grid,
 * queried with today's date. For a trip picked there, its matches go in a lower grid where each
 * row's checkbox joins or cancels through TripBL. State that must survive postbacks lives in
 * ViewState: the mode ("TripAction"), the picked trip id ("UpperTripId") and the cached lists
 * ("_listTrip", "_listMatch"). Handlers set a cache entry to null to force a fresh query, then
 * call the Fill methods and rebind. Row handlers use the grid row index directly as an index into
 * the filled list, so the list order and the bound grid order must agree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using CPoolEntities;
using CPoolBL;

namespace CPool
{
    public partial class MyTripsStatus : System.Web.UI.Page
    {
        /// <summary>
        /// A new instance is created with each page object, that is, once per request.
        /// </summary>
        TripBL _tripBL = new TripBL();

        /// <summary>
        /// Both lists start empty on every request and get data only through FillObjectTripsList
        /// and FillObjectMatchList, so binding a grid before a fill binds an empty list.
        /// </summary>
        List<Trip> _listTrips = new List<Trip>();
        List<TripMatch> _listMatch = new List<TripMatch>();

        /// <summary>
        /// The clock labels refresh on every request, but the grids are built here only on a first
        /// GET that carries TripAction; later postbacks rely on the button and row handlers.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            lblToday.Text = DateTime.Today.ToShortDateString();
            lblTime.Text = DateTime.Now.ToShortTimeString();
            if ((Request.QueryString["TripAction"] != null) && (!IsPostBack))// open the page by me or offer
            {
                // int.Parse throws on a non-numeric TripAction, and a value matching neither case
                // leaves the page with no grid bound.
                switch (int.Parse(Request.QueryString["TripAction"]))
                {

                    case ((int)enmTripAction.Offering):
                        OneOfButtonsClicked((int)enmTripAction.Offering, "Offers", true);
                        break;
                    case ((int)enmTripAction.Applying):
                        OneOfButtonsClicked((int)enmTripAction.Applying, "Applies", false);
                        break;
                }
            }
        }
        /// <summary>
        /// Lazy cache of the upper list: a non-null ViewState entry is reused, otherwise the
        /// identity name (as user id), today and the stored mode are queried and the result is
        /// stored back. Convert.ToInt32 of a missing mode entry gives 0. A null result is stored as
        /// null, which reads as "not cached", so the next call queries again. Keeping the list in
        /// ViewState needs Trip to be serializable and sends the list with the page.
        /// </summary>
        List<Trip> FillObjectTripsList()
        {
            // gets the user's trips and loads them only if the viewstate is empty
            if (this.ViewState["_listTrip"] != null)
                // if true, fill the object with the data from the viewstate
                _listTrips = this.ViewState["_listTrip"] as List<Trip>;
            else
            {
                // else put data into the viewstate
                _listTrips = _tripBL.GetTripsDetailsList(
                    Convert.ToInt32(User.Identity.Name), DateTime.Today, Convert.ToInt32(this.ViewState["TripAction"]));
                this.ViewState["_listTrip"] = _listTrips;

            }

            return _listTrips;
        }
        /// <summary>
        /// Works the same way as FillObjectTripsList, but tripId is used only on a reload. While a
        /// list is cached, that list is returned whatever tripId is passed, which is why callers
        /// clear "_listMatch" before switching to another trip.
        /// </summary>
        List<TripMatch> FillObjectMatchList(int tripId)
        {
            // gets the matching trips and loads them only if the viewstate is empty
            if (this.ViewState["_listMatch"] != null)
                // if true, fill the object with the data from the viewstate
                _listMatch = this.ViewState["_listMatch"] as List<TripMatch>;
            else
            {
                // else put data into the viewstate
                _listMatch = _tripBL.GetTripMatchList(tripId, DateTime.Today, Convert.ToInt32(this.ViewState["TripAction"]));
                this.ViewState["_listMatch"] = _listMatch;

            }

            return _listMatch;
        }
        /// <summary>
        /// Binds whatever the field holds at this moment, so a Fill call must come first in the
        /// same request.
        /// </summary>
        void GridBindTrips()
        {
            this.gvTrips.DataSource = _listTrips;
            this.gvTrips.DataBind();
        }
        void GridBindMatch()
        {
            this.gvMatch.DataSource = _listMatch;
            this.gvMatch.DataBind();
        }
        /// <summary>
        /// Offer mode shows columns 1, 4 and 5 and hides 2, 3 and 6, and apply mode does the
        /// reverse. The indexes follow the column order in the gvTrips markup, so reordering
        /// columns there changes what gets hidden.
        /// </summary>
        void GridTripsColumnVisibility(bool offer)
        {
            this.gvTrips.Columns[2].Visible = !offer;
            this.gvTrips.Columns[3].Visible = !offer;
            this.gvTrips.Columns[6].Visible = !offer;
            this.gvTrips.Columns[1].Visible = offer;
            this.gvTrips.Columns[4].Visible = offer;
            this.gvTrips.Columns[5].Visible = offer;

        }
        /// <summary>
        /// Column 1's header names the other party, and columns 3 and 6 show when applying while 4,
        /// 5 and 7 show when offering. Columns 0 and 2 keep their markup visibility, and indexes
        /// again follow the markup order.
        /// </summary>
        void GridTripsMatchColumnVisibility(bool offer)
        {
            if (!offer)
                this.gvMatch.Columns[1].HeaderText = "Driver Name";
            else
                this.gvMatch.Columns[1].HeaderText = "Passenger Name";
            this.gvMatch.Columns[3].Visible = !offer;
            this.gvMatch.Columns[6].Visible = !offer;
            this.gvMatch.Columns[7].Visible = offer;
            this.gvMatch.Columns[4].Visible = offer;
            this.gvMatch.Columns[5].Visible = offer;

        }
        /// <summary>
        /// Passes the same arguments that Page_Load uses for the matching TripAction query value.
        /// </summary>
        protected void btnOffers_Click(object sender, EventArgs e)
        {
            OneOfButtonsClicked((int)enmTripAction.Offering, "Offers", true);
        }
        protected void btnApplies_Click(object sender, EventArgs e)
        {
            OneOfButtonsClicked((int)enmTripAction.Applying, "Applies", false);
            
        }

        /// <summary>
        /// The mode is stored first so that FillObjectTripsList queries with it, and the trip cache
        /// is cleared to force a fresh query for that mode. The match area is hidden and the
        /// message cleared on both branches, since any matches on screen belonged to the earlier
        /// selection.
        /// </summary>
        void OneOfButtonsClicked(int tripAction, string buttonName, bool columnVisibility)
        {
            this.ViewState["TripAction"] = tripAction;
            this.ViewState["_listTrip"] = null;
            FillObjectTripsList();
            // Only a null list counts as "none found"; an empty list that is not null binds an
            // empty grid under the button's title.
            if (_listTrips == null)
            {
                if( tripAction == (int)enmTripAction.Offering)
                    lblUpperTitle.Text = "No offers were found";
                if (tripAction == (int)enmTripAction.Applying)
                    lblUpperTitle.Text = "No applies were found";
                tdTrips.Style["display"] = "none";
            }
            else
            {
                // The match grid's layout is set here, before it is ever bound, so it already fits
                // the mode when a trip row is picked.
                GridTripsColumnVisibility(columnVisibility);
                GridTripsMatchColumnVisibility(columnVisibility);
                GridBindTrips();
                lblUpperTitle.Text = buttonName;
                tdTrips.Style["display"] = "";
            }
            tdMatch.Style["display"] = "none";
            tdTitleMatch.Style["display"] = "none";
            lblMessage.Text = "";
        }

        /// <summary>
        /// The link's NamingContainer is its GridViewRow, and that row's RowIndex selects from
        /// _listTrips after both caches are cleared. Trips are therefore re-queried, and matches
        /// are queried for the clicked trip instead of coming from an older cache.
        /// </summary>
        protected void lnbDestinaion_Click(object sender, EventArgs e)
        {
            GridViewRow gvr = ((sender as Control).NamingContainer as GridViewRow);
            int gvIndex = gvr.RowIndex;
            this.ViewState["_listMatch"] = null;
            this.ViewState["_listTrip"] = null;
            FillObjectTripsList();
            FillObjectMatchList(_listTrips[gvIndex].TripId);
            // With no matches, only the title cell is shown, and tdMatch stays hidden from when
            // the mode was chosen.
            if (_listMatch == null)
            {
                if (Convert.ToInt32(this.ViewState["TripAction"]) == (int)enmTripAction.Offering)
                    lblLowerTitle.Text = "No applies were found";
                if (Convert.ToInt32(this.ViewState["TripAction"]) == (int)enmTripAction.Applying)
                    lblLowerTitle.Text = "No matched offers were found";
                tdTitleMatch.Style["display"] = "";
            }
            else
            {
                if (Convert.ToInt32(this.ViewState["TripAction"]) == (int)enmTripAction.Offering)
                    lblLowerTitle.Text = "Matched Applies";
                if (Convert.ToInt32(this.ViewState["TripAction"]) == (int)enmTripAction.Applying)
                    lblLowerTitle.Text = "Matched Offers";
                // Saved for cbxJoin_CheckedChanged, which reloads matches and finds the upper trip
                // by this id; it is set only when matches exist.
                this.ViewState["UpperTripId"] = _listTrips[gvIndex].TripId;
                // Rebinding gvTrips keeps its rows in the order of the freshly queried list that
                // row indexes refer to.
                GridBindTrips();
                GridBindMatch();
                tdMatch.Style["display"] = "";
                tdTitleMatch.Style["display"] = "";
                lblMessage.Text = "";

            }
        }
        /// <summary>
        /// Runs once per row during GridBindMatch. For data rows it adds client onclick calls, so a
        /// match with user id 7 and trip id 42 renders OpenUserWindow(7) on the name link and
        /// OpenTripWindow(mode,42) on the destination link. Rows already joined are then ticked and
        /// given the selected row style.
        /// </summary>
        protected void gvMatch_RowDataBound(object sender, GridViewRowEventArgs e)
        {

            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                TripMatch tripMatch = e.Row.DataItem as TripMatch;
                string strTripAction = "OpenTripWindow(" + Convert.ToInt32(this.ViewState["TripAction"]) + "," + tripMatch.TripId + ")";
                string strUserId = "OpenUserWindow(" + tripMatch.TripUserId + ")";
                ((LinkButton)(e.Row.FindControl("lnbPersonName"))).Attributes.Add("onclick", strUserId);
                ((LinkButton)(e.Row.FindControl("lnbDestination"))).Attributes.Add("onclick", strTripAction);
                // "Joined" is read differently per mode. When offering, a match counts as joined
                // when its TripStatus is IsMatchedOffer. When applying, any match whose
                // TripMatchId is not -1 counts, -1 being the unlinked value that a cancellation
                // writes.
                switch (Convert.ToInt32(this.ViewState["TripAction"]))
                {
                    case (int)enmTripAction.Offering:
                        if (tripMatch.TripStatus == (int)enmTripStatus.IsMatchedOffer)
                        {
                            ((CheckBox)(e.Row.FindControl("cbxJoin"))).Checked = true;
                            e.Row.ApplyStyle(gvMatch.SelectedRowStyle);
                        }
                        else
                            ((CheckBox)(e.Row.FindControl("cbxJoin"))).Checked = false;
                        break;
                    case (int)enmTripAction.Applying:
                        if (tripMatch.TripMatchId != -1)
                        {
                            ((CheckBox)(e.Row.FindControl("cbxJoin"))).Checked = true;
                            e.Row.ApplyStyle(gvMatch.SelectedRowStyle);
                        }
                        else
                            ((CheckBox)(e.Row.FindControl("cbxJoin"))).Checked = false;
                        break;
                }
            }

        }
        /// <summary>
        /// Postback from a match row's checkbox: both lists come from the caches (UpperTripId picks
        /// the match set). The join or cancel is done through TripBL by mode and by the new checked
        /// state, and caches are cleared after a change. The end of the method refills and rebinds
        /// both grids.
        /// </summary>
        protected void cbxJoin_CheckedChanged(object sender, EventArgs e)
        {
            TripMatch tripMatch = new TripMatch();
            Trip trip = new Trip();
            GridViewRow gvr = ((sender as Control).NamingContainer as GridViewRow);
            int gvIndex = gvr.RowIndex;

            switch (Convert.ToInt32(this.ViewState["TripAction"]))
            {
                case (int)enmTripAction.Offering:
                    FillObjectMatchList(Convert.ToInt32(this.ViewState["UpperTripId"]));
                    FillObjectTripsList();
                    // The upper trip is the user's own offer, and its TripPlacesAvailable limits
                    // how many passengers can join.
                    trip = _listTrips.Find(tr => tr.TripId == Convert.ToInt32(this.ViewState["UpperTripId"]));

                    if (((CheckBox)(gvr.FindControl("cbxJoin"))).Checked)
                    {
                        // A join takes one seat: the passenger's trip becomes IsMatchedOffer and
                        // the offer drops by 1 place, so 2 becomes 1. At 0 nothing changes, and
                        // the closing rebind reads the unchanged status, so the box shows unticked
                        // again.
                        if (trip.TripPlacesAvailable > 0)
                        {
                            _tripBL.UpdateTripStatus(_listMatch[gvIndex].TripId, (int)enmTripStatus.IsMatchedOffer);
                            _tripBL.UpdatePlacesAvailable(trip.TripId, -1);
                            this.ViewState["_listMatch"] = null;
                            this.ViewState["_listTrip"] = null;
                            lblMessage.Text = "The passenge was joined succesfully";

                        }
                        else
                        {
                            lblMessage.Text = "There is no available seats.Sorry";
                        }

                    }
                    else
                    {
                        // Unticking undoes a join: the passenger's trip goes to NotActive and the
                        // offer gets one place back.
                        _tripBL.UpdateTripStatus(_listMatch[gvIndex].TripId, (int)enmTripStatus.NotActive);
                        _tripBL.UpdatePlacesAvailable(trip.TripId, 1);
                        this.ViewState["_listMatch"] = null;
                        this.ViewState["_listTrip"] = null;
                    }

                    break;
                case (int)enmTripAction.Applying:
                    FillObjectMatchList(Convert.ToInt32(this.ViewState["UpperTripId"]));
                    FillObjectTripsList();
                    if (((CheckBox)(gvr.FindControl("cbxJoin"))).Checked)
                    {
                        // A user may be linked to only one offer, so any match already carrying a
                        // TripMatchId other than -1 blocks a new join.
                        tripMatch = _listMatch.Find(tm => tm.TripMatchId != -1);
                        if (tripMatch != null) // there is active trip for this user id
                            lblMessage.Text = "You can join only to one trip";
                        else
                        {

                            trip = _listTrips.Find(tr => tr.TripId == Convert.ToInt32(this.ViewState["UpperTripId"]));

                            // update the tripMatch id in the trip table
                            if (_tripBL.UpdateTripMatchId(_listMatch[gvIndex].TripId, Convert.ToInt32(this.ViewState["UpperTripId"])))
                            {
                                _tripBL.UpdateTripStatus(trip.TripId, (int)enmTripStatus.IsMatchedApply);
                                lblMessage.Text = "Your request was accepted succesfully";
                                // Selecting the row makes the grid render it with its selected
                                // style.
                                gvMatch.SelectedIndex = gvr.RowIndex;
                                this.ViewState["_listMatch"] = null;
                                this.ViewState["_listTrip"] = null;
                            }
                            else
                                lblMessage.Text = "Your request wasn't accepted. ";
                        }

                    }
                    else
                    {
                        // update the tripMatch id in the trip table
                        if (_tripBL.UpdateTripMatchId(_listMatch[gvIndex].TripId, -1))
                        {
                            this.ViewState["_listMatch"] = null;
                            lblMessage.Text = "Your cancellation  was accepted succesfully";
                        }
                        else
                            lblMessage.Text = "Your cancellation  wasn't accepted";

                        // If the driver had already confirmed this apply (IsMatchedOffer),
                        // cancelling also sets the user's trip to NotActive and gives one seat
                        // back to the offer in the clicked row.
                        trip = _listTrips.Find(tr => tr.TripId == Convert.ToInt32(this.ViewState["UpperTripId"]));

                        if (trip.TripStatus == (int)enmTripStatus.IsMatchedOffer)
                        {
                            _tripBL.UpdateTripStatus(trip.TripId, (int)enmTripStatus.NotActive);
                            _tripBL.UpdatePlacesAvailable(_listMatch[gvIndex].TripId, 1);
                            this.ViewState["_listMatch"] = null;
                            this.ViewState["_listTrip"] = null;
                        }
                    }
                    break;
            }
            // Runs on every path: cleared caches force fresh queries, and untouched ones are
            // reused, so the grids show the state after the change.
            FillObjectMatchList(Convert.ToInt32(this.ViewState["UpperTripId"]));
            FillObjectTripsList();
            GridBindTrips();
            GridBindMatch();

        }


        /// <summary>
        /// The row index picks the trip from the trips list, taken from the cache when one is
        /// present.
        /// </summary>
        protected void lnbDelete_Click(object sender, EventArgs e)
        {

            GridViewRow gvr = ((sender as Control).NamingContainer as GridViewRow);
            int gvIndex = gvr.RowIndex;
            FillObjectTripsList();
            Trip trip = _listTrips[gvIndex];
            switch (Convert.ToInt32(this.ViewState["TripAction"]))
            {
                case (int)enmTripAction.Offering:
                    // The matches of another trip may be kept from an earlier click.
                    this.ViewState["_listMatch"] = null;
                    // An offer is deleted only when it has no matches (a null list); otherwise the
                    // message explains the refusal.
                    FillObjectMatchList(trip.TripId);
                    if (_listMatch == null)
                    {
                        if (_tripBL.DeleteTrip(trip.TripId))
                        {
                            this.ViewState["_listMatch"] = null;
                            this.ViewState["_listTrip"] = null;
                            // Reloads the same way as pressing Offers, which re-queries the trips
                            // and hides the match area.
                            OneOfButtonsClicked((int)enmTripAction.Offering, "Offers", true);
                        }
                    }
                    else
                        lblMessage.Text = " This Offer cannot be deleted";

                    break;
                case (int)enmTripAction.Applying:
                    // An apply already confirmed by a driver (IsMatchedOffer) is kept, and any
                    // other status allows deletion. A false result from DeleteTrip leaves the page
                    // unchanged with no message.
                    if (trip.TripStatus != (int)enmTripStatus.IsMatchedOffer)
                    {
                        if (_tripBL.DeleteTrip(trip.TripId))
                        {
                            this.ViewState["_listMatch"] = null;
                            this.ViewState["_listTrip"] = null;
                            OneOfButtonsClicked((int)enmTripAction.Applying, "Applies",false);

                        }
                    }
                    else
                        lblMessage.Text = " This Apply cannot be deleted";

                    break;
            }



        }


    }
}
