/*
 * Lists the trips returned by TripBL.GetAvailableTrips in the gvTrips grid. The query and binding
 * run only on the first request, and postbacks keep the grid's existing rows instead of querying
 * again.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using CPoolBL;

namespace CPool
{
    public partial class TripsTable : System.Web.UI.Page
    {
        protected TripBL _tripBL = new TripBL();
        protected void Page_Load(object sender, EventArgs e)
        {
            Title = "Trips";
            if (!IsPostBack)
                PopulateTripsTable();
        }

        private void PopulateTripsTable()
        {
            DataTable dTblTrip = _tripBL.GetAvailableTrips();
            gvTrips.DataSource = dTblTrip;
            gvTrips.DataBind();
        }

        protected void GridView1_SelectedIndexChanged(object sender, EventArgs e)
        {

        }
}
}
