// Stand-in for the outside library Microsoft.Practices.EnterpriseLibrary.Validation (Enterprise
// Library's validation block), which no package registry serves: the results of a validation.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Practices.EnterpriseLibrary.Validation
{
    /// <summary>
    /// The results of a validation; valid while it holds no result.
    /// </summary>
    public class ValidationResults : IEnumerable<ValidationResult>
    {
        private readonly List<ValidationResult> results = new List<ValidationResult>();

        public bool IsValid
        {
            get { return this.results.Count == 0; }
        }

        public void AddResult(ValidationResult validationResult)
        {
            this.results.Add(validationResult);
        }

        public void AddAllResults(IEnumerable<ValidationResult> sourceValidationResults)
        {
            this.results.AddRange(sourceValidationResults);
        }

        /// <summary>The number of results.</summary>
        public int Count()
        {
            return this.results.Count;
        }

        /// <summary>The result at the index, in the order they were added.</summary>
        public ValidationResult ElementAt(int index)
        {
            return this.results[index];
        }

        public IEnumerator<ValidationResult> GetEnumerator()
        {
            return this.results.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
