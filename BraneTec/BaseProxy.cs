/*
 * Wraps each SOAP call made by a derived proxy with two trace entries in the current HTTP context,
 * naming the called action before the response is fetched and again after it returns.
 */
using System;
using System.Net;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Web;

namespace BraneTec
{
    /// <summary>
    /// A base class for the proxy classes
    /// It is for statistics collecting
    /// </summary>
    public abstract class BaseProxy : SoapHttpClientProtocol
    {
        protected override System.Net.WebResponse GetWebResponse(WebRequest request)
        {
            string soapAction = request.Headers["SOAPAction"];
            // Quotes are stripped from the SOAPAction header and the URI's path is kept without
            // its leading slash, so a path of /GetData yields GetData. The header must hold an
            // absolute URI.
            string actionName = new Uri(soapAction.Trim('"')).LocalPath.TrimStart('/');

            HttpContext.Current.Trace.Write("BRARITIXStatistics", "Before web service call: " + actionName);
            WebResponse retVal = base.GetWebResponse(request);
            HttpContext.Current.Trace.Write("BRARITIXStatistics", "After web service call: " + actionName);

            return retVal;
        }
    }
}
