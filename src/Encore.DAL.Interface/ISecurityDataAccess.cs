namespace Encore.DAL.Interface
{
    /// <summary>
    /// Data access for the security rules.
    /// </summary>
    public interface ISecurityDataAccess
    {
        /// <summary>The expression of the named rule, or null when there is no such rule.</summary>
        string GetRuleExpression(string ruleName);
    }
}
