/*
 * Checks every rule even after one fails and collects all failures in one ValidationResults, so a
 * blank name and a missing company give two results and an empty result means both rules hold.
 */
using System;
using Encore.BL.Validation.Interface;
using Encore.DataContainers.BusinessUnits;
using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace Encore.BL.Validation
{
    /// <summary>
    /// Checks an office's details before it is saved: the office name and the company are
    /// required.
    /// </summary>
    public class OfficeDetailValidator : IOfficeDetailValidator
    {
        public ValidationResults Validate(OfficeDetail officeDetail)
        {
            ValidationResults results = new ValidationResults();
            // A name of only whitespace counts as missing, the same as null or empty.
            if (String.IsNullOrWhiteSpace(officeDetail.OfficeName))
            {
                results.AddResult(new ValidationResult("The office name is required.", officeDetail, "OfficeDetailVR_OfficeNameRequired", null, null));
            }
            // Zero and negative ids both count as no company.
            if (officeDetail.CompanyId <= 0)
            {
                results.AddResult(new ValidationResult("The office's company is required.", officeDetail, "OfficeDetailVR_CompanyRequired", null, null));
            }
            return results;
        }
    }
}
