/*
 * Plain settable record of a trip request, shaped like an offer but with no places count; its time
 * is an unparsed string.
 */
using System;

namespace CPoolEntities
{
    public class TripsRequest
    {
        public int TripsRequestsId { get; set; }
        public int UserRequestsId { get; set; }
        public int TripsRequestsDestinishion { get; set; }
        public DateTime TripsRequestsDate { get; set; }
        public string TripsRequestsTime { get; set; }
        
    }
}
