/*
 * Builds reports for the signed-in user. A lazily created shared instance sends every lookup
 * through an IBusinessReportDataAccess taken from the DI context, and six of its methods turn the
 * returned rows into UTF-8 CSV bytes held in a MemoryStream. The reminder export goes through a
 * DataTable and writes comma-separated, quoted cells. The demographics, dispensing, company user,
 * Medicare and VIC90 reports each write a title row and a column-name row from resource strings,
 * then one quoted line per record, all joined by the current culture's list separator. The patient
 * reports read an office-level setting to decide whether the identifier column is headed and
 * formatted as an NHS number, and Factory is the only way to get an instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.IO;
using System.Threading;
using Zentevik.Obtedex.TherapyDataContainers;
using System.Security.Principal;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using Encore.DAL.Interface;
using Encore.DI;
using Encore.Exception;
using Encore.DataContainers;
using Encore.DataContainers.Entity;
using Encore.DataContainers.Security;
using Encore.Utilities;

namespace Encore.BL
{
    /// <summary>
    /// BusinessReportFacade
    /// </summary>
    public class BusinessReportFacade
    {
        /// <summary>
        /// Singleton instance
        /// </summary>
        static private BusinessReportFacade businessReportFacade = null;

        /// <summary>
        /// BusinessReportFacade Constructor
        /// </summary>
        BusinessReportFacade(IBusinessReportDataAccess brda)
        {
            // The constructor is private, so this assignment runs only from Factory, and the one
            // object it sets up is then shared by every caller of Factory.
            this.brda = brda;
        }

        /// <summary>
        /// The data-access object that every query in this class goes through; it is assigned only
        /// in the constructor and never replaced afterwards.
        /// </summary>
        private IBusinessReportDataAccess brda;

        /// <summary>
        /// Factory
        /// </summary>
        /// <returns>BusinessReportFacade</returns>
        static public BusinessReportFacade Factory()
        {
            // Lazy creation: the first call builds the instance and later calls return the same
            // one. A failed attempt leaves the field null, so the next call tries the lookup
            // again.
            if (businessReportFacade == null)
            {
                try
                {
                    // Looks the object up by the name "BusinessReportDataAccess". If the
                    // registered object does not implement IBusinessReportDataAccess, the cast
                    // throws InvalidCastException, which the catch below also handles.
                    IBusinessReportDataAccess brda = (IBusinessReportDataAccess)DIContext.GetObject("BusinessReportDataAccess");
                    businessReportFacade = new BusinessReportFacade(brda);
                }
                catch (System.Exception exc)
                {
                    // Any failure in the lookup, the cast or the constructor is rethrown as
                    // DataAccessException with the original exception as the inner one, so callers
                    // get a single exception type when setup fails.
                    throw new DataAccessException("BusinessReportFacade::Factory could not connect to database", exc);
                }
            }

            // Every successful call returns this one shared instance, so any state held through
            // brda is shared by all callers.
            return businessReportFacade;
        }

        /// <summary>
        /// Get masks that need to be replaced
        /// </summary>
        /// <returns>Masks that need to be replaced</returns>
        public IList<MaskReplacementDetails> GetMaskReplacementCandidates()
        {
            // Only the principal's Name is read here, so any identity type works, unlike the
            // methods that need an EncoreIdentity.
            string userName = Thread.CurrentPrincipal.Identity.Name;
            // A fixed 30-day window is passed with the user name; the data access decides how the
            // window is applied.
            int lookAheadDays = 30;
            // The list from the data access is returned as is, with no filtering or sorting in
            // this layer.
            IList<MaskReplacementDetails> maskReplacementList = brda.GetMaskReplacementList(userName, lookAheadDays);

            return maskReplacementList;
        }

        /// <summary>
        /// Get full patient demographics from empower database
        /// </summary>
        /// <returns>Full patient demographics from empower database</returns>
        public IList<FullDemographicsDetails> GetFullDemographics()
        {
            // The current principal's identity must be an EncoreIdentity; otherwise the as-cast
            // yields null and the next line throws NullReferenceException.
            EncoreIdentity identity = Thread.CurrentPrincipal.Identity as EncoreIdentity;
            // Rows are selected by the identity's user name and company id, and the list is
            // returned unchanged.
            IList<FullDemographicsDetails> fullDemographicsList = brda.GetFullDemographicsList(identity.Name, identity.CompanyId);
            return fullDemographicsList;
        }

        /// <summary>
        /// Get CSV Export Information, from empower, from the passed in query parameters.
        /// Currently this will only build the expected datatable for the passed in report.
        /// </summary>
        /// <param name="csvParams">List of query parameters to use for this report.</param>
        /// <param name="fullNameFormat">The system wide fullname format configured.</param>
        /// <returns>Memory stream containing CSV File details.</returns>
        public MemoryStream GetCSVExportDetails(IList<KeyValuePair<string, string>> csvParams, string fullNameFormat)
        {
            // Set only once, at the end, from the finished byte array.
            MemoryStream csvFileMemoryStream = null;
            DataTable csvOutputDataTable = null;

            // Get the report type and use this to determine the Stored Procedures to be used, as well as the params for these SP's.
            string currentReportPage = GetValueFromCSVParams(csvParams, "reportType");
            // Both facades are fetched up front through their own Factory methods; each case below
            // uses one of them.
            ReminderFacade rFacade = ReminderFacade.Factory();
            PatientFacade patientFacade = PatientFacade.Factory();

            // Matching is exact and case-sensitive. Any other value, including the empty string
            // GetValueFromCSVParams returns when reportType is absent, falls to default and leaves
            // the table null, so the conversion after the switch throws NullReferenceException.
            switch (currentReportPage)
            {
                case "RemindersByUser":

                    // Extract the parameters from the CSV params.
                    string uStatus = GetValueFromCSVParams(csvParams, "status");
                    // A missing key gives the empty string rather than null, so the length checks
                    // below are what keep the defaults in place.
                    string uSearchFilter = GetValueFromCSVParams(csvParams, "searchFilter");
                    string uSearchType = GetValueFromCSVParams(csvParams, "searchType");
                    string uSearchCriteria = GetValueFromCSVParams(csvParams, "searchCriteria");

                    // Set up default search Parameters
                    Status resultStatus = Status.All;
                    // If the caller sends nothing, the defaults are all statuses, all active
                    // reminders, and a search by last name.
                    ReminderSearchFilters resultSearchFilter = ReminderSearchFilters.AllActive;
                    PatientSearchType resultPatientSearchType = PatientSearchType.LastName;

                    // Set up defaults
                    if (uStatus != null && uStatus.Length > 0)
                    {
                        // Enum.Parse with ignoreCase true, so "all" and "ALL" both give
                        // Status.All. Text that names no member throws ArgumentException, which
                        // nothing in this method catches.
                        resultStatus = (Status)Enum.Parse(typeof(Status), uStatus, true);
                    }
                    if (uSearchFilter != null && uSearchFilter.Length > 0)
                    {
                        // Parsed the same way as the status; an unknown name throws
                        // ArgumentException here as well.
                        resultSearchFilter = (ReminderSearchFilters)Enum.Parse(typeof(ReminderSearchFilters), uSearchFilter, true);
                    }
                    if (uSearchType != null && uSearchType.Length > 0)
                    {
                        // Selects which patient field uSearchCriteria is matched against.
                        // uSearchCriteria itself is passed on unparsed, even when empty.
                        resultPatientSearchType = (PatientSearchType)Enum.Parse(typeof(PatientSearchType), uSearchType, true);
                    }

                    // Needed only to receive the out total count, which this method does not read.
                    int tempTotalResults = 0;
                    // Fetches every matching reminder in one page: page 1, page size int.MaxValue,
                    // sorted by FullName ascending, for the current user's name. The export
                    // therefore holds all results, not just the ones a paged screen would show.
                    IList<AccessLevelCarrier<Encore.DataContainers.Communications.Reminder>> allReminderAccessLevelCarriers =
                        rFacade.GetRemindersByUser(Encore.BL.Security.UserFacade.GetCurrentUser().Identity.Name,
                                resultStatus, resultSearchFilter, uSearchCriteria, resultPatientSearchType, 1, int.MaxValue, "FullName", "Ascending", out tempTotalResults);
                    // Get All Reminders that can be viewed by the user.
                    IList<Encore.DataContainers.Communications.Reminder> accessableReminderList =
                        ReminderFacade.FilterRemindersWithAccessLevels(allReminderAccessLevelCarriers, AccessLevelTypes.Read);

                    // Convert the reminders list to DataTable
                    csvOutputDataTable = ReminderFacade.ConvertReminderListToDataTable(accessableReminderList, fullNameFormat);

                    // Remove some of the extra values.
                    csvOutputDataTable.Columns.Remove("ReminderID");
                    // DataColumnCollection.Remove(string) throws ArgumentException when the named
                    // column is absent, so ConvertReminderListToDataTable must keep producing all
                    // four of these columns.
                    csvOutputDataTable.Columns.Remove("PatientGuid");
                    csvOutputDataTable.Columns.Remove("Completed");
                    csvOutputDataTable.Columns.Remove("Deleted");

                    // For this case the table now holds only the reminders the user may read,
                    // without the id, GUID and flag columns.
                    break;
                // Exports one patient's reminders. Unlike the by-user case, no access-level
                // filtering is applied to the list.
                case "RemindersByPatient":
                    // Extract the parameters from the CSV params.
                    string pGuid = GetValueFromCSVParams(csvParams, "pgid");
                    string pStatus = GetValueFromCSVParams(csvParams, "status");

                    // Defaults: all statuses, and patient id 0 until a GUID is supplied.
                    Status pResultStatus = Status.All;
                    int pPatientID = 0;

                    // Set up defaults
                    if (pGuid != null && pGuid.Length > 0)
                    {
                        // The pgid text goes through GetSafeGuid and is then resolved to a numeric
                        // patient id. When pgid is absent, the id stays 0 and the query runs with
                        // 0.
                        pPatientID = patientFacade.GetPatientIDByGuid(Encore.Utilities.Utility.GetSafeGuid(pGuid));
                    }
                    if (pStatus != null && pStatus.Length > 0)
                    {
                        // Same case-insensitive parse as in the by-user case; an unknown name
                        // throws ArgumentException.
                        pResultStatus = (Status)Enum.Parse(typeof(Status), pStatus, true);
                    }

                    int pTempTotalResults = 0;
                    // Same single-page fetch as above: page 1, int.MaxValue rows, sorted by
                    // FullName ascending; the total count is not used.
                    IList<Encore.DataContainers.Communications.Reminder> reminderList = rFacade.GetRemindersByPatient(pPatientID, pResultStatus, 1, int.MaxValue, "FullName", "Ascending", out pTempTotalResults);

                    // Convert the reminders list to DataTable
                    csvOutputDataTable = ReminderFacade.ConvertReminderListToDataTable(reminderList, fullNameFormat);

                    // Remove some of the extra values.
                    csvOutputDataTable.Columns.Remove("ReminderID");
                    // Same column removal as the by-user case, so both exports have the same
                    // columns; each Remove throws if its column is absent.
                    csvOutputDataTable.Columns.Remove("PatientGuid");
                    csvOutputDataTable.Columns.Remove("Completed");
                    csvOutputDataTable.Columns.Remove("Deleted");

                    break;

                // No table is built here, and csvOutputDataTable stays null.
                default: break;
            }

            // For now a csv downloads cannot be localized, so encode to UTF8 as default.
            byte[] csvFileContentArray = ConvertDataTableToCSVExportArray(csvOutputDataTable);

            // Should be disposed once passed back to the page.
            csvFileMemoryStream = new MemoryStream(csvFileContentArray);

            // A MemoryStream wrapped around a byte array starts at position 0, ready to read, and
            // cannot grow beyond that array.
            return csvFileMemoryStream;
        }

        /// <summary>
        /// Gets a value from the query parameter list
        /// </summary>
        /// <param name="csvParams">KeyValue pairs of parameters</param>
        /// <param name="key">key of parameter item to get</param>
        /// <returns>string value of parameter</returns>
        private string GetValueFromCSVParams(IList<KeyValuePair<string, string>> csvParams, string key)
        {
            // Returns the value of the first pair whose key is exactly equal (ordinal,
            // case-sensitive), or the empty string when none matches. With
            // [("status","Open"),("status","Closed")] and key "status" the result is "Open". A
            // null list throws when enumerated.
            string value = string.Empty;
            foreach (KeyValuePair<string, string> queryParam in csvParams)
            {
                if (queryParam.Key == key)
                {
                    value = queryParam.Value;
                    break;
                }
            }
            // Can still return null when the matching pair itself holds a null value, which is why
            // the callers check for null as well as length.
            return value;
        }

        /// <summary>
        /// Converts the passed in DataTable to a CSV data array.
        /// </summary>
        /// <param name="dataTable">DataTable containing data for export.</param>
        /// <returns>Byte array of csv data.</returns>
        private byte[] ConvertDataTableToCSVExportArray(DataTable dataTable)
        {
            // Replaced by the encoded output below; this starting value is never returned.
            byte[] csvDataArray = new byte[0];

            // use a string builder to compile the data.
            StringBuilder sbCSVOutput = new StringBuilder();

            // Loop through each column of the header and add the columnname to each (using custom formatting)
            StringBuilder sbCSVHeader = new StringBuilder();

            // Tracks the column index so the comma goes between cells only: with 3 columns, a
            // comma follows index 0 and index 1 but not index 2.
            int columnCounter = 0;
            foreach (DataColumn headerColumn in dataTable.Columns)
            {
                // Each heading is the resource named "ReminderReportCol_" plus the column name; a
                // column named Xyz looks up ReminderReportCol_Xyz. A missing resource returns
                // null, and FormatCsvDataItem then throws on item.Contains.
                sbCSVHeader.Append(FormatCsvDataItem(Encore.BL.Properties.Resources.ResourceManager.GetString("ReminderReportCol_" + headerColumn.ColumnName)));

                // Check if we are not the last item of the array.
                if (columnCounter != dataTable.Columns.Count - 1)
                    sbCSVHeader.Append(",");

                // Incremented after the check, so the check above compares the current column's
                // index with Count - 1.
                columnCounter++;
            }

            // AppendLine ends each line with Environment.NewLine, while the stream-based reports
            // below end their rows with "\n".
            sbCSVOutput.AppendLine(sbCSVHeader.ToString());

            // after column headers have been inserted, loop through all the rows and insert the data.
            object rowValue;
            // Rows are written in table order. With zero rows, the output is just the header line.
            foreach (DataRow csvDataRowObject in dataTable.Rows)
            {
                StringBuilder sbCSVDataRow = new StringBuilder();
                // Reset for each row so the last-column check starts again at index 0.
                columnCounter = 0;

                // Cells come from ToString using the current culture, so DBNull becomes an empty
                // quoted cell and dates and numbers follow that culture's formatting. The
                // delimiter is always a comma, not the culture's list separator used by the other
                // reports.
                foreach (DataColumn dataColumn in dataTable.Columns)
                {
                    // Get DataColumn Value
                    rowValue = csvDataRowObject[dataColumn];

                    // Format the Value
                    sbCSVDataRow.Append(FormatCsvDataItem(rowValue.ToString()));

                    // Check if we are not the last item of the row.
                    if (columnCounter != dataTable.Columns.Count - 1)
                        sbCSVDataRow.Append(",");

                    columnCounter++;
                }
                sbCSVOutput.AppendLine(sbCSVDataRow.ToString());
            }

            // Encoding.UTF8.GetBytes writes no byte-order mark, so the bytes start directly with
            // the header text.
            csvDataArray = System.Text.Encoding.UTF8.GetBytes(sbCSVOutput.ToString());

            return csvDataArray;
        }

        /// <summary>
        /// Formats the item to remove issues with commas and speach marks.
        /// </summary>
        /// <param name="item">CSV Item to format.</param>
        /// <returns>Formatted item string.</returns>
        private string FormatCsvDataItem(string item)
        {
            // Replace any speech marks in existing string with double speech marks, as per csv standards.
            if (item.Contains("\""))
                item = item.Replace("\"", "\"\"");

            // Surround text with speech marks.
            item = "\"" + item + "\"";

            // Every value comes back quoted, whether or not it holds a comma. For example, He said
            // "hi" becomes "He said ""hi""", and an empty string becomes "". A null item throws on
            // Contains.
            return item;
        }

        ///<summary>
        ///Get Fulldemographic details
        ///</summary>
        ///<returns>string stream containing Full Patient demographic list in csv format</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "useNHSNumberFeature")]
        public MemoryStream GetFullDemographicsDetails(string softwareVersion, EncoreIdentity identity, bool useNHSNumberFeature)
        {
            // Rows are fetched before anything is written, by the identity's user name and company
            // id; identity must not be null.
            IList<FullDemographicsDetails> fullDemographicsList = brda.GetFullDemographicsList(identity.Name, identity.CompanyId);
            // The caller owns this stream. After the writes its Position is at the end, so a
            // caller reading it as a stream must rewind first; ToArray is unaffected.
            MemoryStream FullDemographicStream = new MemoryStream();
            byte[] buf = null;
            // The separator comes from the current culture, for example "," in en-US and ";" in
            // many European cultures. The same culture also drives every ToShortDateString below.
            string sep = Thread.CurrentThread.CurrentCulture.TextInfo.ListSeparator;

            // build up the header using the <<Resources
            string headerString =
                  Encore.BL.Properties.Resources.DemoReportCol_DemographicsReport + sep + sep
                + Encore.BL.Properties.Resources.DemoReportCol_Obtedex +
                sep + sep + Encore.BL.Properties.Resources.DemoReportCol_Printedby +
                sep + softwareVersion + sep + sep + Encore.BL.Properties.Resources.DemoReportCol_PrintedDate +
                sep + sep + DateTime.Today.ToShortDateString()
                + sep + sep + sep + sep + sep + sep + sep + sep + sep + sep +
                sep + sep + sep + sep + sep + sep + sep + sep + sep + sep +
                sep + sep + sep + sep + sep + sep + sep + sep + sep + sep +
                sep + sep + sep + sep + "\n";

            // The patient-id column heading, replaced by the NHS-number heading when the office
            // setting below is on.
            string header = Encore.BL.Properties.Resources.DemoReportCol_PatientID;
            AppConfigFacade appConfigFacade = AppConfigFacade.Factory();
            // Reads only the UseNHSNumber setting, at Office level for identity.OfficeId; the
            // final false argument is passed through as is.
            EntitySettings entitySettings = appConfigFacade.GetEntitySettings(
                        EntitySettingDefinitions.OneAsMany(
                            EntitySettingDefinitions.UseNHSNumber),
                            EntityHierarchyLevel.Office, identity.OfficeId, false);
            // This flag drives both the column heading and the formatting of each row's PatientID
            // further down.
            bool useNHSNumber = entitySettings.GetSettingByDefinition(EntitySettingDefinitions.UseNHSNumber).GetValue<bool>();
            if (useNHSNumber)
            {
                header = Encore.BL.Properties.Resources.DemoReportCol_NHSNumber;
            }

            // 38 column names, in the exact order the row-building code below emits its fields.
            // Headings are unquoted resource text, so a heading containing the separator would
            // split into two cells.
            string capsHeaderString
                = Encore.BL.Properties.Resources.DemoReportCol_LastName
                + sep + Encore.BL.Properties.Resources.DemoReportCol_FirstName
                + sep + Encore.BL.Properties.Resources.DemoReportCol_MiddleName
                + sep + header
                + sep + Encore.BL.Properties.Resources.DemoReportCol_DateofBirth
                + sep + Encore.BL.Properties.Resources.DemoReportCol_SetupDate
                + sep + Encore.BL.Properties.Resources.DemoReportCol_Address1
                + sep + Encore.BL.Properties.Resources.DemoReportCol_Address2
                + sep + Encore.BL.Properties.Resources.DemoReportCol_City
                + sep + Encore.BL.Properties.Resources.DemoReportCol_State
                + sep + Encore.BL.Properties.Resources.DemoReportCol_PostalCode
                + sep + Encore.BL.Properties.Resources.DemoReportCol_Country
                + sep + Encore.BL.Properties.Resources.DemoReportCol_HomePhone
                + sep + Encore.BL.Properties.Resources.DemoReportCol_WorkPhone
                + sep + Encore.BL.Properties.Resources.DemoReportCol_AlternatePhone
                + sep + Encore.BL.Properties.Resources.DemoReportCol_Fax
                + sep + Encore.BL.Properties.Resources.DemoReportCol_Email
                + sep + Encore.BL.Properties.Resources.DemoReportCol_BestTimetoContact
                + sep + Encore.BL.Properties.Resources.DemoReportCol_PatientReference
                + sep + Encore.BL.Properties.Resources.DemoReportCol_InsuranceProvider1
                + sep + Encore.BL.Properties.Resources.DemoReportCol_InsurancePlan1
                + sep + Encore.BL.Properties.Resources.DemoReportCol_InsuranceProvider2
                + sep + Encore.BL.Properties.Resources.DemoReportCol_InsurancePlan2
                + sep + Encore.BL.Properties.Resources.DemoReportCol_DMEOffice
                + sep + Encore.BL.Properties.Resources.DemoReportCol_DMEClinician
                + sep + Encore.BL.Properties.Resources.DemoReportCol_PCP
                + sep + Encore.BL.Properties.Resources.DemoReportCol_SleepPhysician
                + sep + Encore.BL.Properties.Resources.DemoReportCol_SleepLab
                + sep + Encore.BL.Properties.Resources.DemoReportCol_TherapyMode
                + sep + Encore.BL.Properties.Resources.DemoReportCol_TherapyDevice
                + sep + Encore.BL.Properties.Resources.DemoReportCol_TherapyStartDate
                + sep + Encore.BL.Properties.Resources.DemoReportCol_CurrentMask
                + sep + Encore.BL.Properties.Resources.DemoReportCol_MaskPrescriptionDate
                + sep + Encore.BL.Properties.Resources.DemoReportCol_CurrentHumidifier
                + sep + Encore.BL.Properties.Resources.DemoReportCol_HumidifierPrescriptionDate
                + sep + Encore.BL.Properties.Resources.DemoReportCol_Status
                + sep + Encore.BL.Properties.Resources.DemoReportCol_DateofComplianceInteraction
                + sep + Encore.BL.Properties.Resources.DemoReportCol_TypeofComplianceInteraction
                + "\n";

            // The title row is written first, then the column-name row. The title row pads itself
            // with 34 trailing separators after the printed date.
            buf = System.Text.Encoding.UTF8.GetBytes(headerString);
            FullDemographicStream.Write(buf, 0, buf.Length);

            buf = System.Text.Encoding.UTF8.GetBytes(capsHeaderString);
            FullDemographicStream.Write(buf, 0, buf.Length);
            string demo;

            // One line per patient. An empty list gives a file with only the two header rows.
            foreach (FullDemographicsDetails fullDemographicDetails in fullDemographicsList)
            {
                demo = string.Empty;

                if (useNHSNumber)
                {
                    // This overwrites PatientID on the list item itself with the NHS-formatted
                    // text, before it is written.
                    fullDemographicDetails.PatientID = LocalizationFormatUtilities.FormatNHSNumber(fullDemographicDetails.PatientID, false);
                }

                // Every field is wrapped in double quotes, with embedded quotes doubled as
                // FormatCsvDataItem does.
                demo = string.Format("\"{0}\"{4}\"{1}\"{4}\"{2}\"{4}\"{3}\"{4}",
                    Utility.EscapeCsvQuotes(fullDemographicDetails.LastName),
                    Utility.EscapeCsvQuotes(fullDemographicDetails.FirstName),
                    Utility.EscapeCsvQuotes(fullDemographicDetails.MiddleName),
                    Utility.EscapeCsvQuotes(fullDemographicDetails.PatientID),
                    sep);

                // Date pattern used throughout: an open quote, the short date unless the value is
                // DateTime.MinValue, then a close quote and the separator. MinValue becomes an
                // empty "" field, so the column count never changes.
                demo += "\"";

                if (fullDemographicDetails.DateOfBirth != DateTime.MinValue)
                    demo += fullDemographicDetails.DateOfBirth.ToShortDateString();

                demo = demo + "\"" + sep;

                demo += "\"";

                if (fullDemographicDetails.SetupDate != DateTime.MinValue)
                    demo += fullDemographicDetails.SetupDate.ToShortDateString();

                demo = demo + "\"" + sep;

                // Twenty-four fields, Address1 through TherapyDevice, each followed by the
                // separator passed as argument {24}. Their order must match the headings Address1
                // through TherapyDevice. The three person columns go through GetFullName with the
                // FullNameTemplate resource.
                demo += string.Format("\"{0}\"{24}\"{1}\"{24}\"{2}\"{24}\"{3}\"{24}\"{4}\"{24}\"{5}\"{24}\"{6}\"{24}\"{7}\"{24}\"{8}\"{24}\"{9}\"{24}\"{10}\"{24}\"{11}\"{24}\"{12}\"{24}\"{13}\"{24}\"{14}\"{24}\"{15}\"{24}\"{16}\"{24}\"{17}\"{24}\"{18}\"{24}\"{19}\"{24}\"{20}\"{24}\"{21}\"{24}\"{22}\"{24}\"{23}\"{24}",
                      Utility.EscapeCsvQuotes(fullDemographicDetails.Address1)
                    , Utility.EscapeCsvQuotes(fullDemographicDetails.Address2)
                    , Utility.EscapeCsvQuotes(fullDemographicDetails.City)
                    , Utility.EscapeCsvQuotes(fullDemographicDetails.State)
                    , Utility.EscapeCsvQuotes(fullDemographicDetails.PostalCode)
                    , Utility.EscapeCsvQuotes(fullDemographicDetails.Country)
                    , Utility.EscapeCsvQuotes(fullDemographicDetails.HomePhone)
                    , Utility.EscapeCsvQuotes(fullDemographicDetails.WorkPhone)
                    , Utility.EscapeCsvQuotes(fullDemographicDetails.AlternatePhone)
                    , Utility.EscapeCsvQuotes(fullDemographicDetails.Fax)
                    , Utility.EscapeCsvQuotes(fullDemographicDetails.Email)
                    , Utility.EscapeCsvQuotes(fullDemographicDetails.BestContactTime)
                    , Utility.EscapeCsvQuotes(fullDemographicDetails.PatientReference)
                    , Utility.EscapeCsvQuotes(fullDemographicDetails.PrimaryInsuranceProvider)
                    , Utility.EscapeCsvQuotes(fullDemographicDetails.PrimaryInsurancePlan)
                    , Utility.EscapeCsvQuotes(fullDemographicDetails.SecondaryInsuranceProvider)
                    , Utility.EscapeCsvQuotes(fullDemographicDetails.SecondaryInsurancePlan)
                    , Utility.EscapeCsvQuotes(fullDemographicDetails.DMEOffice)
                    , Utility.EscapeCsvQuotes(GetFullName(Encore.BL.Properties.Resources.FullNameTemplate, fullDemographicDetails.DMEClinicianLastName, fullDemographicDetails.DMEClinicianFirstName, fullDemographicDetails.DMEClinicianTitle))
                    , Utility.EscapeCsvQuotes(GetFullName(Encore.BL.Properties.Resources.FullNameTemplate, fullDemographicDetails.PCPLastName, fullDemographicDetails.PCPFirstName, fullDemographicDetails.PCPTitle))
                    , Utility.EscapeCsvQuotes(GetFullName(Encore.BL.Properties.Resources.FullNameTemplate, fullDemographicDetails.SleepPhysicianLastName, fullDemographicDetails.SleepPhysicianFirstName, fullDemographicDetails.SleepPhysicianTitle))
                    , Utility.EscapeCsvQuotes(fullDemographicDetails.SleepLabName)
                    , Utility.EscapeCsvQuotes(fullDemographicDetails.TherapyMode)
                    , Utility.EscapeCsvQuotes(fullDemographicDetails.TherapyDevice), sep);

                // Opens the therapy start date field, which is filled from TherapyRxDate.
                demo += "\"";

                if (fullDemographicDetails.TherapyRxDate != DateTime.MinValue)
                    demo += fullDemographicDetails.TherapyRxDate.ToShortDateString();

                demo = demo + "\"" + sep;

                // The mask name is escaped and quoted like the other text fields; the same pattern
                // is used for the humidifier below.
                demo = demo + "\"" + Utility.EscapeCsvQuotes(fullDemographicDetails.Mask) + "\"" + sep;

                demo += "\"";

                if (fullDemographicDetails.MaskRxDate != DateTime.MinValue)
                    demo += fullDemographicDetails.MaskRxDate.ToShortDateString();

                demo = demo + "\"" + sep;

                demo = demo + "\"" + Utility.EscapeCsvQuotes(fullDemographicDetails.Humidifier) + "\"" + sep;

                demo += "\"";

                if (fullDemographicDetails.HumidifierRxDate != DateTime.MinValue)
                    demo += fullDemographicDetails.HumidifierRxDate.ToShortDateString();

                demo = demo + "\"" + sep;

                // Status is the localized Active or Inactive resource text, quoted but not
                // escaped.
                if (fullDemographicDetails.Active == true)
                    demo = demo + "\"" + Encore.BL.Properties.Resources.DemoReportCol_Active + "\"";
                else
                    demo = demo + "\"" + Encore.BL.Properties.Resources.DemoReportCol_Inactive + "\"";

                demo += sep;

                demo += "\"";

                // Date of the last interaction, empty when MinValue, following the same pattern as
                // the other dates.
                if (fullDemographicDetails.LastInteractionDate != DateTime.MinValue)
                    demo += fullDemographicDetails.LastInteractionDate.ToShortDateString();

                demo = demo + "\"" + sep;

                demo += "\"";

                // Undefined is checked on the Encore enum, but the name is produced by a converter
                // for the Zentevik enum; the two must share underlying values for the name to
                // match.
                if (fullDemographicDetails.LastInteractionType != Encore.DataContainers.InteractionTypes.Undefined)
                {
                    TypeConverter tc = TypeDescriptor.GetConverter(typeof(Zentevik.Obtedex.TherapyDataContainers.InteractionTypes));
                    demo += tc.ConvertToString(fullDemographicDetails.LastInteractionType);
                }

                // The last field has no trailing separator; the closing quote and "\n" end the
                // line.
                demo += "\"\n";

                // Each row is encoded and written as soon as it is built, so the whole report is
                // never held as one string.
                buf = System.Text.Encoding.UTF8.GetBytes(demo);
                FullDemographicStream.Write(buf, 0, buf.Length);
            }
            // Returned with Position at the end of the written data, just like the other stream
            // reports.
            return FullDemographicStream;
        }

        /// <summary>
        /// Get Dispensing Report details
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns>string stream containing the dispensing report in csv format</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "useNHSNumberFeature")]//disable until it is needed
        public MemoryStream GetDispensingReportDetails(string softwareVersion, DateTime startDate, DateTime endDate, List<int> offices, List<EquipmentType> EquipmentTypeList, bool currentPrescription, bool useNHSNumberFeature, EncoreIdentity identity)
        {
            // The culture list separator, as in the other stream reports.
            string sep = Thread.CurrentThread.CurrentCulture.TextInfo.ListSeparator;
            // Converts the chosen equipment types into the numeric ids the data access filters on.
            List<int> InteractionIDs = GetinteractionIDs(EquipmentTypeList);
            // The end date is moved one day later before the query, so an end date of the 10th is
            // passed as the 11th.
            endDate = endDate.AddDays(1);
            // The software version, office list, prescription flag and identity are all passed
            // through to the data access.
            IList<FullDispensingDetails> dispensingDetailsList = brda.GetDispensingReportList(softwareVersion, startDate, endDate, offices, InteractionIDs, currentPrescription, identity);
            MemoryStream DispensingStream = new MemoryStream();
            byte[] buf = null;

            // build up the header using the Resources
            string headerString =
                Encore.BL.Properties.Resources.DispReportCol_DispensingReport + sep + sep
                + Encore.BL.Properties.Resources.DispReportCol_Obtedex +
                sep + sep + Encore.BL.Properties.Resources.DispReportCol_PrintedBy +
                sep + softwareVersion + sep + sep + Encore.BL.Properties.Resources.DispReportCol_PrintedDate +
                sep + sep + DateTime.Today.ToShortDateString()
                + sep + sep + sep + sep + sep + sep + sep + sep + sep + sep +
                sep + sep + sep + sep + sep + sep + sep + sep + sep + sep +
                sep + sep + sep + sep + sep + sep + sep + sep + sep + sep +
                sep + sep + sep + sep + "\n";

            // The patient-id heading, replaced when the office uses NHS numbers.
            string header = Encore.BL.Properties.Resources.DispReportCol_PatientID;
            AppConfigFacade appConfigFacade = AppConfigFacade.Factory();
            EntitySettings entitySettings = appConfigFacade.GetEntitySettings(
                        EntitySettingDefinitions.OneAsMany(
                            EntitySettingDefinitions.UseNHSNumber),
                            EntityHierarchyLevel.Office, identity.OfficeId, false);
            bool useNHSNumber = entitySettings.GetSettingByDefinition(EntitySettingDefinitions.UseNHSNumber).GetValue<bool>();
            if (useNHSNumber)
            {
                // This uses the DemoReportCol_NHSNumber resource, the same heading as the
                // demographics report, rather than a DispReportCol one.
                header = Encore.BL.Properties.Resources.DemoReportCol_NHSNumber;
            }

            // 23 column names followed by a trailing separator. The data rows end without one, so
            // the header line has one more empty cell.
            string capsHeaderString
                = Encore.BL.Properties.Resources.DispReportCol_LastName
                + sep + Encore.BL.Properties.Resources.DispReportCol_FirstName
                + sep + Encore.BL.Properties.Resources.DispReportCol_MiddleName
                + sep + header
                + sep + Encore.BL.Properties.Resources.DispReportCol_PatientStatus
                + sep + Encore.BL.Properties.Resources.DispReportCol_SetupDate
                + sep + Encore.BL.Properties.Resources.DispReportCol_PatientReference
                + sep + Encore.BL.Properties.Resources.DispReportCol_InsuranceProvider1
                + sep + Encore.BL.Properties.Resources.DispReportCol_SleepLab
                + sep + Encore.BL.Properties.Resources.DispReportCol_PCP
                + sep + Encore.BL.Properties.Resources.DispReportCol_DMEOffice
                + sep + Encore.BL.Properties.Resources.DispReportCol_DMEClinician
                + sep + Encore.BL.Properties.Resources.DispReportCol_RxType
                + sep + Encore.BL.Properties.Resources.DispReportCol_RxDate
                + sep + Encore.BL.Properties.Resources.DispReportCol_SerialNumber
                + sep + Encore.BL.Properties.Resources.DispReportCol_TherapyDevice
                + sep + Encore.BL.Properties.Resources.DispReportCol_TherapyMode
                + sep + Encore.BL.Properties.Resources.DispReportCol_PatientModem
                + sep + Encore.BL.Properties.Resources.DispReportCol_EncoreID
                + sep + Encore.BL.Properties.Resources.DispReportCol_Mask
                + sep + Encore.BL.Properties.Resources.DispReportCol_Comment
                + sep + Encore.BL.Properties.Resources.DispReportCol_Humidifier
                + sep + Encore.BL.Properties.Resources.DispReportCol_Accessory
                + sep
                + "\n";

            // The title row goes first, padded with 34 trailing separators like the demographics
            // title.
            buf = System.Text.Encoding.UTF8.GetBytes(headerString);
            DispensingStream.Write(buf, 0, buf.Length);

            buf = System.Text.Encoding.UTF8.GetBytes(capsHeaderString);
            DispensingStream.Write(buf, 0, buf.Length);
            string dispensing;

            foreach (FullDispensingDetails fullDispensingDetails in dispensingDetailsList)
            {
                dispensing = string.Empty;
                // A local copy is formatted, so the list item's PatientID is left unchanged,
                // unlike in the demographics and Medicare reports.
                string PatientId = fullDispensingDetails.PatientID;
                if (useNHSNumber)
                {
                    PatientId = LocalizationFormatUtilities.FormatNHSNumber(fullDispensingDetails.PatientID, false);
                }
                dispensing = string.Format("\"{0}\"{4}\"{1}\"{4}\"{2}\"{4}\"{3}\"{4}",
                    Utility.EscapeCsvQuotes(fullDispensingDetails.LastName),
                    Utility.EscapeCsvQuotes(fullDispensingDetails.FirstName),
                    Utility.EscapeCsvQuotes(fullDispensingDetails.MiddleName),
                    Utility.EscapeCsvQuotes(PatientId),
                    sep);

                // PatientStatus true is written as the Active resource text, and false as
                // Inactive.
                if (fullDispensingDetails.PatientStatus == true)
                    dispensing = dispensing + "\"" + Encore.BL.Properties.Resources.DispReportCol_Active + "\"";
                else
                    dispensing = dispensing + "\"" + Encore.BL.Properties.Resources.DispReportCol_Inactive + "\"";

                // Closes the status field and opens the setup date field in a single step.
                dispensing = dispensing + sep + "\"";

                if (fullDispensingDetails.SetupDate != DateTime.MinValue)
                    dispensing += fullDispensingDetails.SetupDate.ToShortDateString();

                dispensing = dispensing + "\"" + sep;

                // Seven fields. The seventh treats RxType as a resource key: its localized text is
                // written unescaped, a key with no resource gives null, which string.Format writes
                // as an empty field, and a null RxType throws ArgumentNullException in GetString.
                dispensing += string.Format("\"{0}\"{7}\"{1}\"{7}\"{2}\"{7}\"{3}\"{7}\"{4}\"{7}\"{5}\"{7}\"{6}\"{7}",
                    Utility.EscapeCsvQuotes(fullDispensingDetails.PatientReference)
                   , Utility.EscapeCsvQuotes(fullDispensingDetails.PrimaryInsuranceProvider)
                   , Utility.EscapeCsvQuotes(fullDispensingDetails.SleepLab)
                   , Utility.EscapeCsvQuotes(GetFullName(Encore.BL.Properties.Resources.FullNameTemplate, fullDispensingDetails.PCPLastName, fullDispensingDetails.PCPFirstName, fullDispensingDetails.PCPTitle))
                   , Utility.EscapeCsvQuotes(fullDispensingDetails.DMEOffice)
                   , Utility.EscapeCsvQuotes(GetFullName(Encore.BL.Properties.Resources.FullNameTemplate, fullDispensingDetails.DMEClinicianLastName, fullDispensingDetails.DMEClinicianFirstName, fullDispensingDetails.DMEClinicianTitle))
                   , Encore.BL.Properties.Resources.ResourceManager.GetString(fullDispensingDetails.RxType)
                   , sep);

                dispensing += "\"";

                // The prescription date is empty when it is DateTime.MinValue.
                if (fullDispensingDetails.RxDate != DateTime.MinValue)
                    dispensing += fullDispensingDetails.RxDate.ToShortDateString();

                dispensing = dispensing + "\"" + sep;

                // Serial number, therapy device and therapy mode, in that order, each followed by
                // the separator.
                dispensing += string.Format("\"{0}\"{3}\"{1}\"{3}\"{2}\"{3}", Utility.EscapeCsvQuotes(fullDispensingDetails.SerialNumber), Utility.EscapeCsvQuotes(fullDispensingDetails.TherapyDevice), Utility.EscapeCsvQuotes(fullDispensingDetails.TherapyMode), sep);

                // The modem flag is written as the localized Yes or No text.
                if (fullDispensingDetails.PatientonModem == true)
                    dispensing = dispensing + "\"" + Encore.BL.Properties.Resources.Yes + "\"";
                else
                    dispensing = dispensing + "\"" + Encore.BL.Properties.Resources.No + "\"";

                dispensing = dispensing + sep;

                // The final five fields. The last placeholder, {4}, has an opening quote but no
                // closing quote or separator; the next line closes it.
                dispensing += string.Format("\"{0}\"{5}\"{1}\"{5}\"{2}\"{5}\"{3}\"{5}\"{4}", Utility.EscapeCsvQuotes(fullDispensingDetails.EncoreID)
                                    , Utility.EscapeCsvQuotes(fullDispensingDetails.Mask)
                                    , Utility.EscapeCsvQuotes(fullDispensingDetails.MastComment)
                                    , Utility.EscapeCsvQuotes(fullDispensingDetails.Humidifier)
                                    , Utility.EscapeCsvQuotes(fullDispensingDetails.Accessory)

                                    , sep);
                // Ends the row with "\n", not Environment.NewLine.
                dispensing += "\"\n";

                buf = System.Text.Encoding.UTF8.GetBytes(dispensing);
                DispensingStream.Write(buf, 0, buf.Length);
            }
            return DispensingStream;
        }

        ///<summary>
        /// Get full name from template
        ///</summary>
        ///<param name="template">format of a full name</param>
        ///<param name="lName">last name</param>
        ///<param name="fName">first name</param>
        ///<param name="title">title</param>
        ///<returns>full name</returns>
        private static string GetFullName(string template, string lName, string fName, string title)
        {
            // A null or empty template gives an empty name, whatever names are passed in.
            string fullName = string.Empty;
            if (!string.IsNullOrEmpty(template))
            {
                //get full name
                fullName = template;
                // String.Replace with a null replacement removes the placeholder, so a missing
                // name leaves only the template's literal text around it.
                fullName = fullName.Replace("%FirstName%", fName);
                fullName = fullName.Replace("%LastName%", lName);
                fullName = fullName.Replace("%Title%", title);
                //remove extra commas, semi-colons and spaces
                if (string.IsNullOrEmpty(fName) || string.IsNullOrEmpty(lName))
                {
                    // This clean-up runs only when the first or last name is empty: it removes
                    // every comma and semicolon, including any inside the names, then trims. With
                    // a template "%Title% %LastName%, %FirstName%", last name Smith and no first
                    // name or title, " Smith, " becomes "Smith".
                    System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[;,]");
                    string newString = regex.Replace(fullName, string.Empty);
                    // When both names are present, nothing is trimmed, so an empty title can leave
                    // a leading space in the result.
                    fullName = newString.Trim();
                }
            }
            return fullName;
        }

        ///<summary>
        /// get interaction IDs for equipment types
        ///</summary>
        ///<param name="EquipmentTypeList">list of types of equipment</param>
        ///<returns>List of interaction IDs</returns>
        private static List<int> GetinteractionIDs(List<EquipmentType> EquipmentTypeList)
        {
            // The output follows the input order, repeats ids for repeated types, and adds nothing
            // for any other equipment type. For example, [Mask, Therapy] gives [7, 10], and an
            // empty list gives an empty list.
            List<int> InteractionIDs = new List<int>();

            foreach (EquipmentType equipmentType in EquipmentTypeList)
            {
                if (equipmentType == EquipmentType.Therapy)
                {
                    InteractionIDs.Add(10);
                }
                else if (equipmentType == EquipmentType.Mask)
                {
                    InteractionIDs.Add(7);
                }
                else if (equipmentType == EquipmentType.Humidifier)
                {
                    InteractionIDs.Add(11);
                }
                else if (equipmentType == EquipmentType.Accessory)
                {
                    InteractionIDs.Add(14);
                }
            }
            return InteractionIDs;
        }

        /// <summary>
        /// Gets the company user report details.
        /// </summary>
        /// <param name="softwareVersion">The software version.</param>
        /// <param name="identity">The identity.</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]//disabling to keep ms jobject in scope while returning
        public MemoryStream GetCompanyUserReportDetails(string softwareVersion, EncoreIdentity identity)
        {
            MemoryStream companyStream = new MemoryStream();
            // The report is scoped by the identity's user name alone, which is passed to the data
            // access.
            string practioner = identity.Name;

            // Fetched before the stream is built; the helper only formats what this returns.
            IList<Encore.DataContainers.People.UserManagementDetails> companyUserList = brda.GetUserManagementReportList(practioner);
            OfficeFacade officeFacade = OfficeFacade.Factory();
            officeFacade.GetCompanyNameById(identity.CompanyId);
            // The helper builds the complete CSV stream, and that stream is what the caller
            // receives.
            companyStream = GetCompanyUserReportStream(companyUserList, softwareVersion);
            return companyStream;
        }

        /// <summary>
        /// Gets the company user report stream.
        /// </summary>
        /// <param name="companyUserList">The company user list.</param>
        /// <param name="softwareVersion">The software version.</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]//disable as ms dispose urself
        private static MemoryStream GetCompanyUserReportStream(IList<Encore.DataContainers.People.UserManagementDetails> companyUserList,
                                                     string softwareVersion)
        {
            // Separator from the current culture, as in the other reports.
            string sep = Thread.CurrentThread.CurrentCulture.TextInfo.ListSeparator;
            MemoryStream UserManagementStream = new MemoryStream();
            byte[] buf = null;

            // build up the header using the Resources
            string headerString =
            Encore.BL.Properties.Resources.CompanyUserReportCol_CompanyUserReport + sep + sep
            + Encore.BL.Properties.Resources.DispReportCol_Obtedex +
            sep + sep + Encore.BL.Properties.Resources.DispReportCol_PrintedBy +
            sep + softwareVersion + sep + sep + sep + Encore.BL.Properties.Resources.DispReportCol_PrintedDate +
            sep + DateTime.Today.ToShortDateString()
            + sep + sep + Environment.NewLine;

            // 11 column names plus a trailing separator. The title row above ends with
            // Environment.NewLine, while this row ends with "\n".
            string capsHeaderString
                    = Encore.BL.Properties.Resources.CompanyUserReportCol_UserName
                    + sep + Encore.BL.Properties.Resources.CompanyUserReportCol_FirstName
                    + sep + Encore.BL.Properties.Resources.CompanyUserReportCol_LastName
                    + sep + Encore.BL.Properties.Resources.CompanyUserReportCol_OfficeName
                    + sep + Encore.BL.Properties.Resources.CompanyUserReportCol_Status
                    + sep + Encore.BL.Properties.Resources.CompanyUserReportCol_Active
                    + sep + Encore.BL.Properties.Resources.CompanyUserReportCol_UserAccessFilter
                    + sep + Encore.BL.Properties.Resources.CompanyUserReportCol_Description
                    + sep + Encore.BL.Properties.Resources.CompanyUserReportCol_AssignedPatients
                    + sep + Encore.BL.Properties.Resources.CompanyUserReportCol_LastLogIn
                    + sep + Encore.BL.Properties.Resources.CompanyUserReportCol_ExternalID
                    + sep
                    + "\n";

            // The title row places an extra separator before the printed-date label and pads with
            // two separators at the end.
            buf = System.Text.Encoding.UTF8.GetBytes(headerString);
            UserManagementStream.Write(buf, 0, buf.Length);

            buf = System.Text.Encoding.UTF8.GetBytes(capsHeaderString);
            UserManagementStream.Write(buf, 0, buf.Length);
            string user;

            // One line per user. An empty list gives only the two header rows.
            foreach (Encore.DataContainers.People.UserManagementDetails userDetails in companyUserList)
            {
                user = string.Empty;
                user = "\"" + Utility.EscapeCsvQuotes(userDetails.UserName) + "\"" + sep;
                user = user + "\"" + Utility.EscapeCsvQuotes(userDetails.FirstName) + "\"" + sep;
                user = user + "\"" + Utility.EscapeCsvQuotes(userDetails.LastName) + "\"" + sep;
                user = user + "\"" + Utility.EscapeCsvQuotes(userDetails.OfficeName) + "\"" + sep;
                user = user + "\"" + Utility.EscapeCsvQuotes(userDetails.Status) + "\"" + sep;
                // Active is written with bool.ToString, so it appears as True or False, not as
                // localized text; AssignedPatients is also written unescaped.
                user = user + "\"" + userDetails.Active + "\"" + sep;
                user = user + "\"" + Utility.EscapeCsvQuotes(userDetails.UserAccessFilter) + "\"" + sep;
                user = user + "\"" + Utility.EscapeCsvQuotes(userDetails.Description) + "\"" + sep;
                user = user + "\"" + userDetails.AssignedPatients + "\"" + sep;
                // LastLogIn goes out using the culture's general date-and-time format, not the short
                // date used elsewhere; MinValue means never logged in and gives an empty field.
                if (userDetails.LastLogIn != DateTime.MinValue)
                    user = user + "\"" + userDetails.LastLogIn + "\"" + sep;
                else
                    user = user + "\"\"" + sep;
                // Each row ends with a separator and then Environment.NewLine, matching the
                // trailing separator in the column-name row.
                user = user + "\"" + Utility.EscapeCsvQuotes(userDetails.ExternalID) + "\"" + sep;
                user += Environment.NewLine;

                buf = System.Text.Encoding.UTF8.GetBytes(user);
                UserManagementStream.Write(buf, 0, buf.Length);
            }
            // Position is at the end of the data. GetCompanyUserReportDetails passes this stream
            // on unchanged.
            return UserManagementStream;
        }

        ///<summary>
        /// Get cross patient Medicare details
        ///</summary>
        ///<returns>string stream containing the cross patient Medicare list in csv format</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public MemoryStream GetCrossPatientMedicareDetails(string softwareVersion, EncoreIdentity identity)
        {
            // Rows are fetched by the identity's user name and company id before any output is
            // written.
            IList<CrossPatientMedicareDetails> crossPatientMedicareList = brda.GetCrossPatientMedicareList(identity.Name, identity.CompanyId);
            MemoryStream MedicareStream = new MemoryStream();
            byte[] buf = null;
            string sep = Thread.CurrentThread.CurrentCulture.TextInfo.ListSeparator;

            // build up the header using the <<Resources
            string headerString =
                Encore.BL.Properties.Resources.MedicareReportCol_MedicareReport + sep + sep
                + Encore.BL.Properties.Resources.DemoReportCol_Obtedex +
                sep + sep + Encore.BL.Properties.Resources.DemoReportCol_Printedby +
                sep + softwareVersion + sep + sep + Encore.BL.Properties.Resources.DemoReportCol_PrintedDate +
                sep + sep + DateTime.Today.ToShortDateString()
                + sep + sep + sep + sep + sep + sep + sep + sep + sep + sep +
                sep + sep + sep + sep + sep + sep + sep + sep + sep + sep +
                sep + sep + sep + sep + sep + sep + sep + sep + sep + sep +
                sep + sep + sep + sep + "\n";

            // The patient-id heading, switched to the NHS-number heading by the office setting
            // below.
            string header = Encore.BL.Properties.Resources.DemoReportCol_PatientID;
            AppConfigFacade appConfigFacade = AppConfigFacade.Factory();
            EntitySettings entitySettings = appConfigFacade.GetEntitySettings(
                        EntitySettingDefinitions.OneAsMany(
                            EntitySettingDefinitions.UseNHSNumber),
                            EntityHierarchyLevel.Office, identity.OfficeId, false);
            // Same Office-level UseNHSNumber lookup as the demographics report, for
            // identity.OfficeId.
            bool useNHSNumber = entitySettings.GetSettingByDefinition(EntitySettingDefinitions.UseNHSNumber).GetValue<bool>();
            if (useNHSNumber)
            {
                header = Encore.BL.Properties.Resources.DemoReportCol_NHSNumber;
            }

            // 27 column names, in the order each row writes its fields, with no trailing
            // separator.
            string capsHeaderString
                = Encore.BL.Properties.Resources.DemoReportCol_LastName
                + sep + Encore.BL.Properties.Resources.DemoReportCol_FirstName
                + sep + Encore.BL.Properties.Resources.DemoReportCol_MiddleName
                + sep + header
                + sep + Encore.BL.Properties.Resources.DemoReportCol_SetupDate
                + sep + Encore.BL.Properties.Resources.DemoReportCol_PatientReference
                + sep + Encore.BL.Properties.Resources.DemoReportCol_InsuranceProvider1
                + sep + Encore.BL.Properties.Resources.DemoReportCol_InsurancePlan1
                + sep + Encore.BL.Properties.Resources.DemoReportCol_InsuranceProvider2
                + sep + Encore.BL.Properties.Resources.DemoReportCol_InsurancePlan2
                + sep + Encore.BL.Properties.Resources.DemoReportCol_DMEOffice
                + sep + Encore.BL.Properties.Resources.DemoReportCol_DMEClinician
                + sep + Encore.BL.Properties.Resources.DemoReportCol_PCP
                + sep + Encore.BL.Properties.Resources.DemoReportCol_SleepPhysician
                + sep + Encore.BL.Properties.Resources.DemoReportCol_SleepLab
                + sep + Encore.BL.Properties.Resources.DemoReportCol_TherapyStartDate
                + sep + Encore.BL.Properties.Resources.DemoReportCol_CurrentMask
                + sep + Encore.BL.Properties.Resources.DemoReportCol_MaskPrescriptionDate
                + sep + Encore.BL.Properties.Resources.DemoReportCol_CurrentHumidifier
                + sep + Encore.BL.Properties.Resources.DemoReportCol_HumidifierPrescriptionDate
                + sep + Encore.BL.Properties.Resources.DemoReportCol_Status
                + sep + Encore.BL.Properties.Resources.DemoReportCol_DateofComplianceInteraction
                + sep + Encore.BL.Properties.Resources.DemoReportCol_TypeofComplianceInteraction
                + sep + Encore.BL.Properties.Resources.MedicareReportCol_Best30StartDate
                + sep + Encore.BL.Properties.Resources.MedicareReportCol_CMSNotificationCreatedDate
                + sep + Encore.BL.Properties.Resources.MedicareReportCol_CMSNotificationDeletedDate
                + sep + Encore.BL.Properties.Resources.MedicareReportCol_CMSCompliancePercentage
                + "\n";

            // Title row first, padded with 34 separators, then the column-name row.
            buf = System.Text.Encoding.UTF8.GetBytes(headerString);
            MedicareStream.Write(buf, 0, buf.Length);

            buf = System.Text.Encoding.UTF8.GetBytes(capsHeaderString);
            MedicareStream.Write(buf, 0, buf.Length);
            string medicare;

            foreach (CrossPatientMedicareDetails demographicDetails in crossPatientMedicareList)
            {
                medicare = string.Empty;

                if (useNHSNumber)
                {
                    // As in the demographics report, this overwrites PatientID on the list item
                    // itself.
                    demographicDetails.PatientID = LocalizationFormatUtilities.FormatNHSNumber(demographicDetails.PatientID, false);
                }

                // The four name and identifier fields, each escaped, quoted and followed by the
                // separator.
                medicare = string.Format("\"{0}\"{4}\"{1}\"{4}\"{2}\"{4}\"{3}\"{4}",
                    Utility.EscapeCsvQuotes(demographicDetails.LastName),
                    Utility.EscapeCsvQuotes(demographicDetails.FirstName),
                    Utility.EscapeCsvQuotes(demographicDetails.MiddleName),
                    Utility.EscapeCsvQuotes(demographicDetails.PatientID),
                    sep);

                medicare += "\"";

                if (demographicDetails.SetupDate != DateTime.MinValue)
                    medicare += demographicDetails.SetupDate.ToShortDateString();

                medicare = medicare + "\"" + sep;

                // Ten fields, PatientReference through SleepLabName, each followed by the
                // separator given as argument {10}.
                medicare += string.Format("\"{0}\"{10}\"{1}\"{10}\"{2}\"{10}\"{3}\"{10}\"{4}\"{10}\"{5}\"{10}\"{6}\"{10}\"{7}\"{10}\"{8}\"{10}\"{9}\"{10}",
                      Utility.EscapeCsvQuotes(demographicDetails.PatientReference)
                    , Utility.EscapeCsvQuotes(demographicDetails.PrimaryInsuranceProvider)
                    , Utility.EscapeCsvQuotes(demographicDetails.PrimaryInsurancePlan)
                    , Utility.EscapeCsvQuotes(demographicDetails.SecondaryInsuranceProvider)
                    , Utility.EscapeCsvQuotes(demographicDetails.SecondaryInsurancePlan)
                    , Utility.EscapeCsvQuotes(demographicDetails.DMEOffice)
                    , Utility.EscapeCsvQuotes(GetFullName(Encore.BL.Properties.Resources.FullNameTemplate, demographicDetails.DMEClinicianLastName, demographicDetails.DMEClinicianFirstName, demographicDetails.DMEClinicianTitle))
                    , Utility.EscapeCsvQuotes(GetFullName(Encore.BL.Properties.Resources.FullNameTemplate, demographicDetails.PCPLastName, demographicDetails.PCPFirstName, demographicDetails.PCPTitle))
                    , Utility.EscapeCsvQuotes(GetFullName(Encore.BL.Properties.Resources.FullNameTemplate, demographicDetails.SleepPhysicianLastName, demographicDetails.SleepPhysicianFirstName, demographicDetails.SleepPhysicianTitle))
                    , Utility.EscapeCsvQuotes(demographicDetails.SleepLabName)
                    , sep);

                medicare += "\"";

                if (demographicDetails.TherapyRxDate != DateTime.MinValue)
                    medicare += demographicDetails.TherapyRxDate.ToShortDateString();

                medicare = medicare + "\"" + sep;

                medicare = medicare + "\"" + Utility.EscapeCsvQuotes(demographicDetails.Mask) + "\"" + sep;

                medicare += "\"";

                if (demographicDetails.MaskRxDate != DateTime.MinValue)
                    medicare += demographicDetails.MaskRxDate.ToShortDateString();

                medicare = medicare + "\"" + sep;

                medicare = medicare + "\"" + Utility.EscapeCsvQuotes(demographicDetails.Humidifier) + "\"" + sep;

                medicare += "\"";

                if (demographicDetails.HumidifierRxDate != DateTime.MinValue)
                    medicare += demographicDetails.HumidifierRxDate.ToShortDateString();

                medicare = medicare + "\"" + sep;

                // The localized Active or Inactive text, quoted but not escaped, followed by the
                // separator on the next step.
                if (demographicDetails.Active == true)
                    medicare = medicare + "\"" + Encore.BL.Properties.Resources.DemoReportCol_Active + "\"";
                else
                    medicare = medicare + "\"" + Encore.BL.Properties.Resources.DemoReportCol_Inactive + "\"";

                medicare += sep;

                medicare += "\"";

                if (demographicDetails.LastInteractionDate != DateTime.MinValue)
                    medicare += demographicDetails.LastInteractionDate.ToShortDateString();

                medicare = medicare + "\"" + sep;

                medicare += "\"";

                // An Undefined interaction type leaves an empty quoted field; any other type is
                // written by name through the same converter as the demographics report.
                if (demographicDetails.LastInteractionType != Encore.DataContainers.InteractionTypes.Undefined)
                {
                    TypeConverter tc = TypeDescriptor.GetConverter(typeof(Zentevik.Obtedex.TherapyDataContainers.InteractionTypes));
                    medicare += tc.ConvertToString(demographicDetails.LastInteractionType);
                }

                medicare = medicare + "\"" + sep;

                medicare += "\"";

                // The start of the best 30 days, empty when DateTime.MinValue; the two CMS
                // notification dates follow the same rule.
                if (demographicDetails.Best30DaysStart != DateTime.MinValue)
                {
                    medicare += demographicDetails.Best30DaysStart.ToShortDateString();
                }

                medicare = medicare + "\"" + sep;

                medicare += "\"";

                if (demographicDetails.CmsNotificationCreatedDate != DateTime.MinValue)
                {
                    medicare += demographicDetails.CmsNotificationCreatedDate.ToShortDateString();
                }

                medicare = medicare + "\"" + sep;

                medicare += "\"";

                if (demographicDetails.CmsNotificationDeletedDate != DateTime.MinValue)
                {
                    medicare += demographicDetails.CmsNotificationDeletedDate.ToShortDateString();
                }

                medicare = medicare + "\"" + sep;

                // Math.Round(x, 1) rounds to one decimal place with midpoint-to-even rounding, and
                // the concatenation formats it with the current culture. For example, 87.46
                // becomes 87.5, or 87,5 in a culture that uses a decimal comma.
                medicare += "\"" + Math.Round(demographicDetails.Best30DaysCompliancePercentage, 1);

                // Closes the last field and ends the line; no separator follows it.
                medicare += "\"\n";

                buf = System.Text.Encoding.UTF8.GetBytes(medicare);
                MedicareStream.Write(buf, 0, buf.Length);
            }
            return MedicareStream;
        }

        /// <summary>
        /// Gets CSV stream for Cross Patient VIC90 data sheet business report.
        /// </summary>
        /// <param name="numberOfYears">No.of Years for which data need to be exported.</param>
        /// <returns></returns>
        public MemoryStream GetCrossPatientVIC90DataStream(string softwareVersion, byte numberOfYears)
        {
            // The current principal's identity must be an EncoreIdentity; unlike the other report
            // methods, this one takes no identity parameter.
            EncoreIdentity identity = Thread.CurrentPrincipal.Identity as EncoreIdentity;
            // The cutoff is the current UTC time minus numberOfYears whole years, so 2 means two
            // years back. The company id is narrowed to short for this call, which runs outside
            // the try, so its failures are not wrapped.
            IList<CrossPatientVIC90Details> vic90DetailsList = brda.GetCrossPatientVIC90List((short)identity.CompanyId, DateTime.UtcNow.AddYears(-1 * numberOfYears));
            byte[] buf = null;
            // Created before the try so that the catch can dispose it.
            MemoryStream vic90DataStream = new MemoryStream();

            try
            {
                // Culture list separator, used for every field in this report.
                string separator = Thread.CurrentThread.CurrentCulture.TextInfo.ListSeparator;

                // build up the header using the Resources
                string headerString =
                    Encore.BL.Properties.Resources.VIC90BusinessReportCol_VIC90ReportName + separator + separator
                    + Encore.BL.Properties.Resources.DemoReportCol_Obtedex + separator + separator
                    + Encore.BL.Properties.Resources.DemoReportCol_Printedby + separator + softwareVersion + separator + separator
                    + Encore.BL.Properties.Resources.DemoReportCol_PrintedDate + separator + separator + DateTime.Today.ToShortDateString()
                    + separator + separator + separator + separator + separator + separator + separator + separator + separator + separator
                    + separator + separator + separator + separator + separator + separator + separator + separator + separator + separator
                    + separator + separator + separator + separator + separator + separator + separator + separator + separator + separator
                    + separator + separator + separator + separator + "\n";

                // 21 column names in row order, with no trailing separator; rows also end without
                // one.
                string firstHeaderRow = Encore.BL.Properties.Resources.VIC90BusinessReportCol_LastName
                    + separator + Encore.BL.Properties.Resources.VIC90BusinessReportCol_FirstName
                    + separator + Encore.BL.Properties.Resources.VIC90BusinessReportCol_MiddleName
                    + separator + Encore.BL.Properties.Resources.VIC90BusinessReportCol_PatientID
                    + separator + Encore.BL.Properties.Resources.VIC90BusinessReportCol_PatientOffice
                    + separator + Encore.BL.Properties.Resources.VIC90BusinessReportCol_PatientSetupDate
                    + separator + Encore.BL.Properties.Resources.VIC90BusinessReportCol_InteractionDate
                    + separator + Encore.BL.Properties.Resources.VIC90BusinessReportCol_PrimaryInsuranceProvider
                    + separator + Encore.BL.Properties.Resources.VIC90BusinessReportCol_PrimaryInsurancePlanName
                    + separator + Encore.BL.Properties.Resources.VIC90BusinessReportCol_BenefitManager
                    + separator + Encore.BL.Properties.Resources.VIC90BusinessReportCol_VIC90Code
                    + separator + Encore.BL.Properties.Resources.VIC90BusinessReportCol_StartDate
                    + separator + Encore.BL.Properties.Resources.VIC90BusinessReportCol_EndDate
                    + separator + Encore.BL.Properties.Resources.VIC90BusinessReportCol_DaysInVIC90Code
                    + separator + Encore.BL.Properties.Resources.VIC90BusinessReportCol_DaysMorethan4Hours
                    + separator + Encore.BL.Properties.Resources.VIC90BusinessReportCol_PercentDaysMorethan4Hours
                    + separator + Encore.BL.Properties.Resources.VIC90BusinessReportCol_DaysMorethan30Minutes
                    + separator + Encore.BL.Properties.Resources.VIC90BusinessReportCol_Best30StartDate
                    + separator + Encore.BL.Properties.Resources.VIC90BusinessReportCol_DaysMorethan4HoursInBest30
                    + separator + Encore.BL.Properties.Resources.VIC90BusinessReportCol_AverageHoursInLast30
                    + separator + Encore.BL.Properties.Resources.VIC90BusinessReportCol_AverageHoursInLast90
                    + "\n";

                // The title row is written first, padded with 34 separators.
                buf = System.Text.Encoding.UTF8.GetBytes(headerString);
                vic90DataStream.Write(buf, 0, buf.Length);

                // Second header line which includes all the column names
                buf = System.Text.Encoding.UTF8.GetBytes(firstHeaderRow);
                vic90DataStream.Write(buf, 0, buf.Length);

                string vic90Data;
                // Reused across rows, and set only in the 90-day branch below.
                double average = 0d;
                foreach (CrossPatientVIC90Details vic90Details in vic90DetailsList)
                {
                    vic90Data = string.Empty;
                    // The first 14 fields. Dates here are written without a MinValue check. The
                    // code gets dots inserted at 11, 7 and 3, working from the right so earlier
                    // inserts don't shift later positions: ABCDEFGHIJKL becomes ABC.DEFG.HIJK.L. A
                    // code shorter than 11 characters throws ArgumentOutOfRangeException.
                    vic90Data = string.Format("\"{0}\"{14}\"{1}\"{14}\"{2}\"{14}\"{3}\"{14}\"{4}\"{14}\"{5}\"{14}\"{6}\"{14}\"{7}\"{14}\"{8}\"{14}\"{9}\"{14}\"{10}\"{14}\"{11}\"{14}\"{12}\"{14}\"{13}\"{14}",
                        Utility.EscapeCsvQuotes(vic90Details.PatientLastName),
                        Utility.EscapeCsvQuotes(vic90Details.PatientFirstName),
                        Utility.EscapeCsvQuotes(vic90Details.PatientMiddleName),
                        Utility.EscapeCsvQuotes(vic90Details.PatientID),
                        Utility.EscapeCsvQuotes(vic90Details.PatientOffice),
                        vic90Details.PatientSetupDate.ToShortDateString(),
                        vic90Details.InteractionDate.ToShortDateString(),
                        Utility.EscapeCsvQuotes(vic90Details.PrimaryInsuranceProvider),
                        Utility.EscapeCsvQuotes(vic90Details.PrimaryInsurancePlanName),
                        Utility.EscapeCsvQuotes(vic90Details.BenefitManagerID),
                        vic90Details.VIC90Code.Insert(11, ".").Insert(7, ".").Insert(3, "."),
                        vic90Details.StartDate.ToShortDateString(),
                        vic90Details.EndDate.ToShortDateString(),
                        vic90Details.TotalNumberOfDays,
                        separator);

                    vic90Data += "\"";
                    // The compliant-day count and the percentage are written only when the code
                    // period is exactly 90 days and the count is present; otherwise both fields
                    // get the NA resource text.
                    if (vic90Details.TotalNumberOfDays == 90 && vic90Details.CompliantDaysIn90DayPeriod != null)
                    {
                        vic90Data = vic90Data + vic90Details.CompliantDaysIn90DayPeriod;
                        vic90Data = vic90Data + "\"" + separator + "\"";
                        // The casts make this a floating-point division. For example, 64 of 90
                        // days gives 71.11, which rounds to 71.1, and 63 gives exactly 70.
                        average = ((double)vic90Details.CompliantDaysIn90DayPeriod / (double)vic90Details.TotalNumberOfDays) * 100;
                        vic90Data = vic90Data + Math.Round(average, 1);

                    }
                    else
                    {
                        // Writes NA into both fields at once, closing the first and opening the
                        // second, so the column count matches the other branch.
                        vic90Data = vic90Data + Encore.BL.Properties.Resources.NA + "\"" + separator + "\"" + Encore.BL.Properties.Resources.NA;
                    }
                    vic90Data = vic90Data + "\"" + separator;

                    vic90Data += "\"";
                    // The days-with-usage count uses the same exactly-90-days rule and shows NA
                    // otherwise.
                    if (vic90Details.TotalNumberOfDays == 90 &&
                        vic90Details.DaysWithUsageIn90DayPeriod != null)
                    {
                        vic90Data += vic90Details.DaysWithUsageIn90DayPeriod.ToString();
                    }
                    else
                    {
                        vic90Data += Encore.BL.Properties.Resources.NA;
                    }

                    vic90Data = vic90Data + "\"" + separator;

                    vic90Data += "\"";
                    // The best-30 start date also needs a 90-day period; Value is read only after
                    // the null check.
                    if (vic90Details.TotalNumberOfDays == 90 && vic90Details.Best30StartDate != null)
                    {
                        vic90Data += vic90Details.Best30StartDate.Value.ToShortDateString();
                    }
                    else
                    {
                        vic90Data += Encore.BL.Properties.Resources.NA;
                    }

                    vic90Data = vic90Data + "\"" + separator;

                    vic90Data += "\"";
                    // The compliant days in the 30-day period use the same 90-day rule.
                    if (vic90Details.TotalNumberOfDays == 90 && vic90Details.CompliantDaysIn30DayPeriod != null)
                    {
                        vic90Data += vic90Details.CompliantDaysIn30DayPeriod.ToString();
                    }
                    else
                    {
                        vic90Data += Encore.BL.Properties.Resources.NA;
                    }
                    vic90Data = vic90Data + "\"" + separator;

                    vic90Data += "\"";
                    // The averages depend only on being present, not on the period length, and are
                    // rounded to one decimal place.
                    if (vic90Details.AverageTherapyHoursPerDayOverLast30 != null)
                    {
                        vic90Data += Math.Round((double)vic90Details.AverageTherapyHoursPerDayOverLast30, 1).ToString();
                    }
                    else
                    {
                        vic90Data += Encore.BL.Properties.Resources.NA;
                    }

                    vic90Data = vic90Data + "\"" + separator;

                    vic90Data += "\"";
                    if (vic90Details.AverageTherapyHoursPerDayOverLast90 != null)
                    {
                        vic90Data += Math.Round((double)vic90Details.AverageTherapyHoursPerDayOverLast90, 1).ToString();
                    }
                    else
                    {
                        vic90Data += Encore.BL.Properties.Resources.NA;
                    }

                    // The last average closes the row without a separator and ends it with "\n".
                    vic90Data += "\"";
                    vic90Data += "\n";

                    buf = System.Text.Encoding.UTF8.GetBytes(vic90Data);
                    vic90DataStream.Write(buf, 0, buf.Length);
                }
            }
            catch (System.Exception exc)
            {
                // On any failure while writing, the partly written stream is disposed and dropped,
                // and the error is rethrown as EncoreNetException with the original as its inner
                // exception, so the caller never gets a partial report.
                vic90DataStream.Dispose();
                vic90DataStream = null;
                throw new EncoreNetException("Unknown exception occured while generating VIC90 business report", exc);
            }

            // Returned with Position at the end of the written data.
            return vic90DataStream;
        }

        /// <summary>
        /// Gets the clinicians.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <returns></returns>
        public IList<Tuple<int,string,string>> GetClinicians(string userName)
        {
            // Passes the user name straight to the data access and returns its tuples unchanged.
            return brda.GetClinicians(userName);
        }
    }
}
