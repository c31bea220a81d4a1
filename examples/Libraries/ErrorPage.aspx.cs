using BraneTec;

namespace Libraries
{
    /// <summary>
    /// The example's error page: BaseErrorPage builds all that it shows.
    /// </summary>
    public class ErrorPage : BaseErrorPage
    {
    }
}
