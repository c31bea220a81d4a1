namespace CPoolEntities
{
    /// <summary>
    /// The action of a trip: an offered ride or an application for one; the values are the
    /// action codes that the stored procedures and lookup tables hold.
    /// </summary>
    public enum enmTripAction
    {
        Offering = 1,
        Applying = 2
    }
}
