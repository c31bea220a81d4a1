/*
 * Plain settable record of a user's contact details and default trip settings. The class does no
 * checks, so empty or malformed phone, email and time strings are stored as set.
 */
namespace CPoolEntities
{
    public class User
    {
        public int UserId { get; set; }
        public string UserFirstName { get; set; }
        public string UserLastName { get; set; }
        public string CellPhoneNumber { get; set; }
        public string OfficePhoneNumber { get; set; }
        public string EmailAddress { get; set; }
        public int DefaultDestination { get; set; }
        public string DefaultTimeSpanFrom { get; set; }
        public string DefaultTimeSpanTill { get; set; }
        public int DefaultPlacesAvailble { get; set; }
        public string UserPassword { get; set; }
        
    }
}
