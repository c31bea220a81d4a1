/*
 * Holds trip data as plain settable records with no logic. Trip carries a full trip record, and
 * TripMatch carries a smaller view that adds PersonName. Both types are marked serializable, so
 * their auto-property backing fields take part in runtime serialization, and renaming a property
 * changes the serialized shape. Nothing checks the values: an unset int reads 0, an unset DateTime
 * reads DateTime.MinValue, and an unset string reads null.
 */
using System;

namespace CPoolEntities
{
    [Serializable]
    public class Trip
    {
        public int TripId
            {
                get;
                set;
            }

        public int TripUserId
            {
                get;
                set;
            }

        public int TripAction
            {
                get;
                set;
            }

        /// <summary>
        /// The calendar day is held here, while the time window sits in the two string properties
        /// below, so the class never combines them into one moment.
        /// </summary>
        public DateTime TripDate
            {
                get;
                set;
            }

        /// <summary>
        /// The numeric code and the string TripTeurDestinishion are set independently, and nothing
        /// keeps them in step with each other.
        /// </summary>
        public int TripCodeDestinishion
            {
                get;
                set;
            }

        public String TripTeurDestinishion
            {
                get;
                set;
            }

        /// <summary>
        /// The From and Till times are strings and are never parsed, so a From later than Till, or
        /// text that is not a time, is stored as given.
        /// </summary>
        public String TripTimeSpanFrom
            {
                get;
                set;
            }

        public String TripTimeSpanTill
            {
                get;
                set;
            }

        public int TripPickupLocation
            {
                get;
                set;
            }

        public string TripTeurPickupLocation
            {
                get;
                set;
            }
        public int TripPlacesAvailable
            {
                get;
                set;
            }

        public String TripComments
            {
                get;
                set;
            }

        public int TripMatchId
            {
                get;
                set;
            }

        public DateTime TripCreateTime
            {
                get;
                set;
            }

        /// <summary>
        /// TripStatus and TripTeurStatus are paired like the destination properties, and the class
        /// leaves them free to disagree.
        /// </summary>
        public int TripStatus
            {
                get;
                set;
            }

        public string TripTeurStatus
            {
                get;
                set;
            }
    }
    [Serializable]
    public class TripMatch
        {
        public int TripId
            {
                get;
                set;
            }

        public int TripUserId
            {
                get;
                set;
            }

        public String PersonName
            {
                get;
                set;
            }

        /// <summary>
        /// This name differs from Trip's TripCodeDestinishion, as TeurDestination and
        /// TripPlaceAvailable do, so copying between the two types by property name does not pair
        /// these values.
        /// </summary>
        public int TripCodeDestination
            {
                get;
                set;
            }

        public String TeurDestination
            {
                get;
                set;
            }

        public String TripTimeSpanFrom
            {
                get;
                set;
            }

        public String TripTimeSpanTill
            {
                get;
                set;
            }

        public int TripPlaceAvailable
            {
                get;
                set;
            }

        public int TripStatus
            {
                get;
                set;
            }

        public string TripTeurStatus
            {
                get;
                set;
            }

        public int TripMatchId
            {
                get;
                set;
            }

    }
}
