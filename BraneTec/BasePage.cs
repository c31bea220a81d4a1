using System;
using System.Configuration;
using RalbeNia;

namespace BraneTec
{
    /// <summary>
    /// Base page that redirects unhandled errors to the error page
    /// </summary>
    public class BasePage : System.Web.UI.Page
    {
        /// <summary>
        /// Initializes a new instance of the BasePage class.
        /// </summary>
        public BasePage()
        {
            // Wires the page's Error event so unhandled exceptions from any derived page go to the
            // error page.
            Error += new EventHandler(BasePage_Error);
        }


        /// <summary>
        /// Gets or sets the errorObject.
        /// </summary>
        public ErrorContainer ErrorObject
        {
            get { return _errorObject; }
            set { _errorObject = value; }
        }

        /// <summary>
        /// Gets or sets the customErrorMessage.
        /// </summary>
        public string CustomErrorMessage
        {
            get { return _customErrorMessage; }
            set { _customErrorMessage = value; }
        }

        /// <summary>
        /// BasePage_Error
        /// </summary>
        /// <param name="sender">Object sender</param>
        /// <param name="e">EventArgs e</param>
        private void BasePage_Error(object sender, EventArgs e)
        {
            // The last server error must be read before ClearError, which discards it.
            ErrorObject.Exception = System.Web.HttpContext.Current.Server.GetLastError();
            ErrorObject.CustomErrorMessage = CustomErrorMessage;
            // Clearing the error stops ASP.NET from showing its own error page, so the transfer
            // below takes effect.
            System.Web.HttpContext.Current.Server.ClearError();
            // App settings override the default error page URL only when the key exists.
            if (ConfigurationManager.AppSettings["ErrorPage"] != null)
                _errorPageUrl = ConfigurationManager.AppSettings["ErrorPage"];
            if (ConfigurationManager.AppSettings["SqlErrorXML"] != null)
                ErrorObject.SqlErrorXMLPath = ConfigurationManager.AppSettings["SqlErrorXML"];

            // Session can only be touched when the handler declares session support; otherwise
            // Session would throw.
            if (RequestHasSession)
                Session["ErrorObj"] = null;

            // Transfer keeps the form and query values and ends the current response, so code
            // after it does not run.
            System.Web.HttpContext.Current.Server.Transfer(_errorPageUrl, true);
        }

        /// <summary>
        /// check if the request has session or not
        /// </summary>
        public static bool RequestHasSession
        {
            // True for handlers with either read-write or read-only session state.
            get { return System.Web.HttpContext.Current.Handler is System.Web.SessionState.IRequiresSessionState || System.Web.HttpContext.Current.Handler is System.Web.SessionState.IReadOnlySessionState; }
        }

        /// <summary>
        /// The errorPageUrl.
        /// </summary>
        private string _errorPageUrl = "~//ErrorPage.aspx";

        /// <summary>
        /// The sqlErrorXMLPath.
        /// </summary>
        private string _sqlErrorXMLPath = @"~\BraritixXml\SqlError.xml";

        /// <summary>
        /// The _errorObject.
        /// </summary>
        private ErrorContainer _errorObject = new ErrorContainer();

        /// <summary>
        /// The _customErrorMessage.
        /// </summary>
        private string _customErrorMessage;

    }
}
