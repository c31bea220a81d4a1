namespace BRARITIXKlali.Enums
{
    /// <summary>
    /// The input masks that MaskedTextBox applies to its text.
    /// </summary>
    public enum MaskedTextBoxType
    {
        Time,
        ShortDate,
        PhoneNumber,
        CellularNumber,
        Numeric
    }
}
