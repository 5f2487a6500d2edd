namespace Encore.DAL.Interface.Settings
{
    public interface ISettingsDataAccess
    {
    }
}
