/*
 * Page code-behind whose empty load handler adds no server-side behavior beyond its markup.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CPoolBL;
using CPoolEntities;

namespace CPool
{
    public partial class SearchTrips : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
