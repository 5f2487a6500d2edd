namespace Encore.DAL.Interface
{
    public interface ICustomQuestionnaireDataAccess
    {
    }
}
