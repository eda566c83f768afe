namespace PropertyCardV2
{
    /// <summary>
    /// Values are not contiguous, so do not treat them as array indexes.
    /// </summary>
    public enum LengthUnit_e
    {
        MM = 0,
        CM = 1,
        M = 2,
        IC = 3,
        MR = 8,
    }

    public enum WeightUnit_e
    {
        /// <summary>
        /// Starts at 1; 0 is not a defined member.
        /// </summary>
        MG = 1,
        G = 2,
        KG = 3,
        GBP = 4,
    }
}
