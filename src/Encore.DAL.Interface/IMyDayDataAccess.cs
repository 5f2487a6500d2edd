namespace Encore.DAL.Interface
{
    public interface IMyDayDataAccess
    {
    }
}
