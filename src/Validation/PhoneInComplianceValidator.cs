/*
 * Checks phoned-in figures and collects every failed check instead of stopping at the first.
 * Missing data is the exception: it ends the check at once with a single result. Each result's
 * target is the offending figure itself, not the whole data object. The checksum is compared with
 * the private Checksum only after it is known to lie in 0-99, so a bad checksum never gives two
 * results.
 */
using Encore.BL.Validation.Interface;
using Encore.DataContainers;
using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace Encore.BL.Validation
{
    /// <summary>
    /// Phoned-in compliance figures are valid when they name their interaction, the days with
    /// usage lie between 0 and the days of the period, the compliant days between 0 and the days
    /// with usage, and the two-digit checksum (0-99) equals (TotalDays + DaysWithUsage +
    /// CompliantDays + UsageHours) mod 100.
    /// </summary>
    public class PhoneInComplianceValidator : IPhoneInComplianceValidator
    {
        public ValidationResults Validate(PhoneInComplianceInteractionData phoneInData)
        {
            ValidationResults results = new ValidationResults();
            if (phoneInData == null)
            {
                results.AddResult(new ValidationResult("The phone-in data is missing.", null, "PhoneInComplianceVR_Required", null, null));
                return results;
            }
            if (phoneInData.InteractionID <= 0)
            {
                results.AddResult(new ValidationResult("The interaction is required.", phoneInData.InteractionID, "PhoneInComplianceVR_InteractionRequired", null, null));
            }
            // A negative TotalDays is reported under the days-with-usage key, because with
            // TotalDays below zero no DaysWithUsage can be in range.
            if (phoneInData.TotalDays < 0 || phoneInData.DaysWithUsage < 0 || phoneInData.DaysWithUsage > phoneInData.TotalDays)
            {
                results.AddResult(new ValidationResult("The days with usage must be between 0 and the days of the period.", phoneInData.DaysWithUsage, "PhoneInComplianceVR_DaysWithUsageOutOfRange", null, null));
            }
            // This check is made against DaysWithUsage even when that figure already failed above,
            // so one bad figure can give two results.
            if (phoneInData.CompliantDays < 0 || phoneInData.CompliantDays > phoneInData.DaysWithUsage)
            {
                results.AddResult(new ValidationResult("The compliant days must be between 0 and the days with usage.", phoneInData.CompliantDays, "PhoneInComplianceVR_CompliantDaysOutOfRange", null, null));
            }
            if (phoneInData.Checksum < 0 || phoneInData.Checksum > 99)
            {
                results.AddResult(new ValidationResult("The checksum must be between 0 and 99.", phoneInData.Checksum, "PhoneInComplianceVR_ChecksumOutOfRange", null, null));
            }
            else if (phoneInData.Checksum != Checksum(phoneInData))
            {
                results.AddResult(new ValidationResult("The checksum does not match the figures.", phoneInData.Checksum, "PhoneInComplianceVR_ChecksumInvalid", null, null));
            }
            return results;
        }

        /// <summary>The checksum the device shows beside the figures.</summary>
        private static int Checksum(PhoneInComplianceInteractionData phoneInData)
        {
            int sum = phoneInData.TotalDays + phoneInData.DaysWithUsage + phoneInData.CompliantDays + phoneInData.UsageHours;
            // Adding 100 before the second modulo keeps a negative sum inside 0-99: a sum of -3
            // gives -3 % 100 = -3, then (-3 + 100) % 100 = 97. A positive example: 30 + 28 + 25 +
            // 180 = 263 gives 63.
            return ((sum % 100) + 100) % 100;
        }
    }
}
