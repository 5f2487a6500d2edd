namespace Encore.Features
{
    /// <summary>
    /// The kinds of agreement a company or user accepts.
    /// </summary>
    public enum LicenseType
    {
    }
}
