using System;
using ObreTia.Entities;

namespace Libraries
{
    /// <summary>
    /// An example entity for BaseEntity's Clone and Compare.
    /// </summary>
    [Serializable]
    public class Ride : BaseEntity
    {
        public string Driver { get; set; }
        public int Seats { get; set; }
    }
}
