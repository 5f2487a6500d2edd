namespace Encore.DataContainers
{
    /// <summary>
    /// The country a company ships to. CA and Canada are one value under two names (company
    /// records use the code, the signed-in identity the name), so either name compares equal.
    /// </summary>
    public enum Country
    {
        None = 0,
        US = 1,
        CA = 2,
        Canada = CA
    }
}
