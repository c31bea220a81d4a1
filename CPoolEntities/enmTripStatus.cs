namespace CPoolEntities
{
    /// <summary>
    /// The status of a trip; the values are the status codes of the database's status lookup.
    /// </summary>
    public enum enmTripStatus
    {
        NotActive = 1,
        IsMatchedOffer = 2,
        IsMatchedApply = 3
    }
}
