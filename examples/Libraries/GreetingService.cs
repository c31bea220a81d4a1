using System.Web.Services;

namespace Libraries
{
    /// <summary>
    /// A one-method web service for the example's SOAP proxy (Greeting.asmx).
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    public class GreetingService : WebService
    {
        [WebMethod]
        public string Hello(string name)
        {
            return "Hello, " + name;
        }
    }
}
