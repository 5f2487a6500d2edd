/*
 * Builds a billing report as delimited text in memory for one company. Rows come from the therapy
 * data access, and each row is written as one line of quoted fields into a stream that is handed
 * back to the caller. A cached facade instance, created once by Factory from the
 * dependency-injection context, holds the data access object that every report call uses. The
 * field separator and the date format both follow the current thread's culture, so the same data
 * can produce different bytes for different users.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Encore.DAL.Interface;
using Encore.Exception;
using Encore.DataContainers;
using Encore.DI;
using Encore.Utilities;
using Encore.DAL.Interface.Reporting;
using System.Threading;
using Encore.DataContainers.Security;


namespace Encore.BL
{
    public class BusinessTherapyReportFacade
    {
        /// <summary>
        /// Shared by every caller once created. It stays null if the first creation fails, so the
        /// next Factory call tries again.
        /// </summary>
        private static BusinessTherapyReportFacade _businessTherapyReportFacade;
        private ITherapyDataAccess _therapyDataAccess;

        private BusinessTherapyReportFacade(ITherapyDataAccess therapyDataAccess)
        {
            _therapyDataAccess = therapyDataAccess;
        }

        /// <summary>
        /// Resolves the data access object by the name "TherapyDataAccess" only on the first
        /// successful call. Any exception from the lookup or the cast is wrapped in a
        /// DataAccessException, with the original as inner exception.
        /// </summary>
        public static BusinessTherapyReportFacade Factory()
        {
            if (_businessTherapyReportFacade == null)
            {
                try
                {

                    ITherapyDataAccess theTherapyDataAccess = (ITherapyDataAccess)DIContext.GetObject("TherapyDataAccess");
                    _businessTherapyReportFacade = new BusinessTherapyReportFacade(theTherapyDataAccess);
                }
                catch (System.Exception e)
                {
                    throw new DataAccessException("BusinessTherapyReportFacade::Factory could not connect to database", e);
                }
            }

            return _businessTherapyReportFacade;
        }

        /// <summary>
        /// The stream is not disposed here because ownership passes to the caller, who must dispose
        /// it.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public MemoryStream GetCNAMBillingReport(int companyID)
        {
            // Taken from the culture rather than fixed to a comma, so the delimiter changes with
            // the user's locale. For example, en-US gives "," while many European cultures give
            // ";".
            string listSeparator = Thread.CurrentThread.CurrentCulture.TextInfo.ListSeparator;

            MemoryStream myMemoryStream = new MemoryStream();

            // Fetched before anything is written, so if the data access throws, no partial stream
            // is returned.
            IList<CNAMBillingReportData> cnamBillingData = _therapyDataAccess.GetCNAMBillingReportData(companyID);
            // The 21 header cells are localized resource strings wrapped in quotes without
            // escaping. The last format item adds one more separator, so each line ends with a
            // trailing separator and then a bare "\n" with no "\r".
            string headerString = string.Format(
                "\"{0}\"" + listSeparator +  //CompanyName
                "\"{1}\"" + listSeparator +  //Serial #
                "\"{2}\"" + listSeparator + //Modem ID 
                "\"{3}\"" + listSeparator + //Account ID
                "\"{4}\"" + listSeparator +  //Patient Last Name
                "\"{5}\"" + listSeparator +  //Patient First Name
                "\"{6}\"" + listSeparator +  //Patient DOB
                "\"{7}\"" + listSeparator +  //Payer Code
                "\"{8}\"" + listSeparator +  //Patient Payer ID
                "\"{9}\"" + listSeparator +  //Other1
                "\"{10}\"" + listSeparator + //Other2
                "\"{11}\"" + listSeparator + //Other3
                "\"{12}\"" + listSeparator + //Setup data
                "\"{13}\"" + listSeparator + //Billing start date
                "\"{14}\"" + listSeparator + //Cycle Start Date
                "\"{15}\"" + listSeparator + //Cycle End Date
                "\"{16}\"" + listSeparator + //Total Usage
                "\"{17}\"" + listSeparator + //Days meeting usage threshold
                "\"{18}\"" + listSeparator + //Compliant
                "\"{19}\"" + listSeparator + //ReimbursementCode
                "\"{20}\"" + //ModelNumber
                "{21}"  +
                "\n",
                Properties.Resources.CNAMBillingCol_CompanyName,
                Properties.Resources.CNAMBillingCol_DeviceSerialNumber,
                Properties.Resources.CNAMBillingCol_ModemEncoreID,
                Properties.Resources.CNAMBillingCol_HomecareProviderID,
                Properties.Resources.CNAMBillingCol_PatientLastName,
                Properties.Resources.CNAMBillingCol_PatientFirstName,
                Properties.Resources.CNAMBillingCol_PatientDateOfBirth,
                Properties.Resources.CNAMBillingCol_PayerCode,
                Properties.Resources.CNAMBillingCol_PatientPayerID,
                Properties.Resources.CNAMBillingCol_Other1,
                Properties.Resources.CNAMBillingCol_Other2,
                Properties.Resources.CNAMBillingCol_Other3,
                Properties.Resources.CNAMBillingCol_SetupDate,
                Properties.Resources.CNAMBillingCol_BillingStartDate,
                Properties.Resources.CNAMBillingCol_CycleStartDate,
                Properties.Resources.CNAMBillingCol_CycleEndDate,
                Properties.Resources.CNAMBillingCol_TotalUsage,
                Properties.Resources.CNAMBillingCol_DaysMeetingUsageThreshold,
                Properties.Resources.CNAMBillingCol_Compliant,
                Properties.Resources.CNAMBillingCol_ReimbursementCode,
                Properties.Resources.CNAMBillingCol_ModelNumber,
                listSeparator
                );
            // Encoding.UTF8.GetBytes emits no byte-order mark, so the stream starts directly with
            // the header text.
            byte[] headerInfo = System.Text.Encoding.UTF8.GetBytes(headerString);
            myMemoryStream.Write(headerInfo, 0, headerInfo.Length);

            OfficeFacade.Factory().GetTzOffsetByUser(Thread.CurrentPrincipal.Identity.Name);
            // Rows are appended in the order the data access returned them. An empty list yields a
            // stream holding only the header line.
            foreach (CNAMBillingReportData iterator in cnamBillingData)
            {
                // Values are wrapped in quotes, with embedded quotes doubled.
                string recordString = string.Format(
                    "\"{0}\"" + listSeparator + //CompanyName
                    "\"{1}\"" + listSeparator + //Serial #
                    "\"{2}\"" + listSeparator + //Modem ID 
                    "\"{3}\"" + listSeparator + //Account ID
                    "\"{4}\"" + listSeparator + //Patient Last Name
                    "\"{5}\"" + listSeparator + // Patient First name
                    "\"{6}\"" + listSeparator + // Date Of Birth
                    "\"{7}\"" + listSeparator + // Payer Code
                    "\"{8}\"" + listSeparator + // "Patient PayerID"
                    "\"{9}\"" + listSeparator + //Other1
                    "\"{10}\"" + listSeparator + //Other2
                    "\"{11}\"" + listSeparator + //Other3
                    "\"{12}\"" + listSeparator + //Setup data
                    "\"{13}\"" + listSeparator + //Billing start date
                    "\"{14}\"" + listSeparator + //Cycle Start Date
                    "\"{15}\"" + listSeparator + //Cycle End Date
                    "\"{16}\"" + listSeparator + //Total Usage
                    "\"{17}\"" + listSeparator + //Days meeting usage threshold
                    "\"{18}\"" + listSeparator + //Compliant
                    "\"{19}\"" + listSeparator + //ReimbursementCode
                    "\"{20}\"" + //ModelNumber
                    "{21}" +
                    "\n",
                    Utility.EscapeCsvQuotes(iterator.CompanyName),
                    Utility.EscapeCsvQuotes(iterator.DeviceSerialNumber),
                    Utility.EscapeCsvQuotes(iterator.ModemEncoreID),
                    Utility.EscapeCsvQuotes(iterator.HomecareProviderID),
                    Utility.EscapeCsvQuotes(iterator.PatientLastName),
                    Utility.EscapeCsvQuotes(iterator.PatientFirstName),
                    FormatDateTime(iterator.PatientDateOfBirth),
                    Utility.EscapeCsvQuotes(iterator.PayerCode),
                    Utility.EscapeCsvQuotes(iterator.PatientPayerID),
                    Utility.EscapeCsvQuotes(iterator.Other1),
                    Utility.EscapeCsvQuotes(iterator.Other2),
                    Utility.EscapeCsvQuotes(iterator.Other3),
                    FormatDateTime(iterator.SetupDate),
                    FormatDateTime(iterator.BillingStartDate),
                    FormatDateTime(iterator.CycleStartDate),
                    FormatDateTime(iterator.CycleEndDate),
                    iterator.TotalUsage,
                    iterator.DaysMeetingUsageThreshold,
                    (iterator.Compliant) ? Properties.Resources.Yes : Properties.Resources.No,
                    Utility.EscapeCsvQuotes(iterator.ReimbursementCode),
                    Utility.EscapeCsvQuotes(iterator.ModelNumber),
                    listSeparator
                    );
                // Under en-US a row reads like "X","Y",…,"Yes","M", followed by a newline. Dates
                // come from FormatDateTime, and TotalUsage and DaysMeetingUsageThreshold use
                // string.Format's default current-culture formatting. Compliant becomes the
                // localized Yes or No resource.
                byte[] recordInfo = System.Text.Encoding.UTF8.GetBytes(recordString);
                myMemoryStream.Write(recordInfo, 0, recordInfo.Length);
            }

            // Position is left at the end of the written data, so a reader must seek to 0 or call
            // ToArray before reading.
            return myMemoryStream;
        }

        /// <summary>
        /// Returns the culture's short date for a date that passes Utility.IsSqlSmallDateTime, e.g.
        /// 3/7/1960 under en-US and 07/03/1960 under en-GB. Any other date becomes an empty string,
        /// which appears in the file as an empty quoted field "".
        /// </summary>
        private static string FormatDateTime(DateTime date)
        {
            if (Utility.IsSqlSmallDateTime(date))
                return date.ToShortDateString();
            else
                return string.Empty;
        }
    }
}
