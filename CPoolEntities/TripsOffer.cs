/*
 * Plain settable record of a trip offer with no checks; TripOfferTime is a free string kept apart
 * from the DateTime TripOfferDate.
 */
using System;

namespace CPoolEntities
{
    public class TripsOffer
    {
        public int TripOfferId { get; set; }
        public int UserOfferId { get; set; }
        public int TripOfferDestinishion { get; set; }
        public int TripOfferAvailbePlaces { get; set; }
        public DateTime TripOfferDate { get; set; }
        public string TripOfferTime { get; set; }
    }
}
