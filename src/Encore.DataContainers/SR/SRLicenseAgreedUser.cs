namespace Encore.DataContainers.SR
{
    public class SRLicenseAgreedUser
    {
    }
}
