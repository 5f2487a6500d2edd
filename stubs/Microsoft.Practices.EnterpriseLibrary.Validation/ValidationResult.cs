// Stand-in for the outside library Microsoft.Practices.EnterpriseLibrary.Validation (Enterprise
// Library's validation block), which no package registry serves: one result of a validation.
namespace Microsoft.Practices.EnterpriseLibrary.Validation
{
    /// <summary>
    /// One failed rule: its message, the value that failed, the key naming the rule, a tag and the
    /// validator that reported it.
    /// </summary>
    public class ValidationResult
    {
        public ValidationResult(string message, object target, string key, string tag, Validator validator)
        {
            this.Message = message;
            this.Target = target;
            this.Key = key;
            this.Tag = tag;
            this.Validator = validator;
        }

        public string Message { get; private set; }

        public object Target { get; private set; }

        public string Key { get; private set; }

        public string Tag { get; private set; }

        public Validator Validator { get; private set; }
    }
}
