namespace Encore.Features
{
    public enum LicenseType
    {

    }
}
