namespace Encore.Features
{
    public class FeatureManager
    {
    }
}
