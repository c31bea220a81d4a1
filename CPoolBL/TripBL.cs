using System;
using System.Collections.Generic;
using System.Data;
using CPoolDAL;
using CPoolEntities;

namespace CPoolBL
{
    public class TripBL
    {

        /// <summary>
        /// Each TripBL builds its own DAL objects, so instances share no DAL state.
        /// </summary>
        CommonDal _dalCommon = new CommonDal();
        TripsDal _dalTrips = new TripsDal();

        /// <summary>
        /// It calls CommonDal for geting destination
        /// </summary>
        /// <returns></returns>
        public DataTable GetDestination()
        {
            return _dalCommon.GetDestination();
        }

        /// <summary>
        /// It calls CommonDal for geting pickup location
        /// </summary>
        /// <returns></returns>
        public DataTable GetPickupLocation()
        {
            return _dalCommon.GetPickupLocation();
        }

        /// <summary>
        /// It calls TripsDAL for geting Availble trips
        /// </summary>
        /// <returns></returns>
        public DataTable GetAvailableTrips()
        {
            return _dalTrips.GetAvailableTrips();
        }


        /// <summary>
        /// It calls TripsDAL for geting Trips Details
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="tripDate"></param>
        /// <param name="tripAction"></param>
        /// <returns></returns>
        public List<Trip> GetTripsDetailsList(int userId, DateTime tripDate, int tripAction)
        {
            // A tripId of 0 selects trips by user, date and action instead of by a single trip.
            DataTable _dt = _dalTrips.GetTripsDetails(0, userId, tripDate, tripAction);
            List<Trip> _listTrip = new List<Trip>();

            // An empty result gives null rather than an empty list, so callers must check for null
            // before iterating.
            if (_dt == null || _dt.Rows.Count == 0)
                return null;

            for (int i = 0; i < _dt.Rows.Count; i++)
            {
                _listTrip.Add(EntityFactory.CreateTrips(_dt.Rows[i]));
            }

            return _listTrip;
        }

        /// <summary>
        /// It calls TripsDAL for getting trip details and returns Trip Entity
        /// </summary>
        /// <param name="tripId"></param>
        /// <returns></returns>
        public Trip GetTripDetails(int tripId)
        {
            // Only tripId filters here: userId and tripAction are 0 and the date is today. Only
            // the first row is mapped, and no rows gives null.
            DataTable _dt = _dalTrips.GetTripsDetails(tripId, 0, DateTime.Today, 0);
            if (_dt.Rows.Count > 0)
                return EntityFactory.CreateTrips(_dt.Rows[0]);
            else
                return null;
        }

        public List<TripMatch> GetTripMatchList(int tripId, DateTime tripDate, int tripAction)
        {
            DataTable _data = _dalTrips.GetTripMatch(tripId, tripDate, tripAction);
            List<TripMatch> _listTrip = new List<TripMatch>();

            // As in GetTripsDetailsList, no rows gives null, not an empty list.
            if (_data == null || _data.Rows.Count == 0)
                return null;

            for (int i = 0; i < _data.Rows.Count; i++)
            {
                _listTrip.Add(EntityFactory.CreateTripMatch(_data.Rows[i]));
            }

            return _listTrip;
        }
        

        /// <summary>
        /// It calls TripsDAL for getting trip match and returns TripMatch Entity
        /// </summary>
        /// <param name="tripId"></param>
        /// <param name="tripDate"></param>
        /// <param name="tripAction"></param>
        /// <returns></returns>
        public TripMatch GetTripMatch(int tripId, DateTime tripDate, int tripAction)
        {
            // Same query as GetTripMatchList, but only the first row becomes a TripMatch. No rows
            // gives null.
            DataTable _dt = _dalTrips.GetTripMatch(tripId, tripDate, tripAction);
            if (_dt.Rows.Count > 0)
                return EntityFactory.CreateTripMatch(_dt.Rows[0]);
            else
                return null;
        }


        /// <summary>
        /// It calls TripsDAL for creating a trip.
        /// </summary>
        /// <param name="_trip"></param>
        /// <returns></returns>
        public bool InsertTrip(Trip _trip)
        {
           return _dalTrips.InsertTripDetails(_trip);
        }

        /// <summary>
        /// The bool result comes straight from TripsDal and is not checked here.
        /// </summary>
        public bool UpdateTripMatchId(int tripId, int matchId)
        {
            return _dalTrips.UpdateTripMatchId(tripId, matchId);
        }

        public bool UpdateTripStatus(int tripId, int status)
        {
            return _dalTrips.UpdateTripStatus(tripId, status);
        }

        public bool UpdatePlacesAvailable(int tripId, int seats)
        {
            return _dalTrips.UpdatePlacesAvailable(tripId, seats);
        }


        public bool DeleteTrip(int tripId)
        {
            return _dalTrips.DeleteTrip(tripId);
        }

        
    }
}
