/*
 * Page code-behind with an empty load handler, so no server-side logic runs here.
 */
using System;
using System.Web;
using System.Web.UI;
using CPoolBL;
using CPoolEntities;

namespace CPool
{
    public partial class TablesManagement : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
