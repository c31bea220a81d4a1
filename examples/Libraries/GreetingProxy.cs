/*
 * Calls the Hello method of the greeting web service over SOAP through BaseProxy's Invoke, at
 * whatever address the constructor is given.
 */
using System.Web.Services;
using System.Web.Services.Protocols;
using BraneTec;

namespace Libraries
{
    /// <summary>
    /// The SOAP client of GreetingService, in the form that wsdl.exe gives, derived from BaseProxy.
    /// </summary>
    [WebServiceBinding(Name = "GreetingServiceSoap", Namespace = "http://tempuri.org/")]
    public class GreetingProxy : BaseProxy
    {
        public GreetingProxy(string url)
        {
            Url = url;
        }

        [SoapDocumentMethod("http://tempuri.org/Hello", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/",
            Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string Hello(string name)
        {
            // The string names the method in the SOAP message; the reply comes back as an array
            // whose first item is the return value.
            object[] results = Invoke("Hello", new object[] { name });
            return (string)results[0];
        }
    }
}
