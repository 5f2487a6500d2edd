// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): the security rules, kept in the
// RuleExpressions table of the in-memory database.
using System;
using System.Linq;
using Encore.DAL.Interface;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// Reads the security rules' expressions.
    /// </summary>
    public class SecurityDataAccess : ISecurityDataAccess
    {
        public string GetRuleExpression(string ruleName)
        {
            Database.RuleExpressionRow row = Database.Current.RuleExpressions.FirstOrDefault(r => string.Equals(r.RuleName, ruleName, StringComparison.OrdinalIgnoreCase));
            return row == null ? null : row.Expression;
        }
    }
}
