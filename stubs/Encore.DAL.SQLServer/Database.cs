// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): the one in-memory database that
// every data-access class of this folder works on. Each table is a List<T> field of this partial
// class; each area of the data tier declares its tables in a Database.<Area>.cs file of its own.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Encore.DataContainers.Security;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// The in-memory database shared by all data-access classes: tables as lists, identities
    /// assigned on insert, and snapshots for transactions.
    /// </summary>
    public partial class Database
    {
        /// <summary>The one database of the process.</summary>
        public static readonly Database Current = new Database();

        private Dictionary<string, int> identities = new Dictionary<string, int>();

        private static readonly MethodInfo memberwiseClone =
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>The identity of the signed-in user (the thread principal's), or null.</summary>
        public static EncoreIdentity CurrentIdentity
        {
            get { return Thread.CurrentPrincipal == null ? null : Thread.CurrentPrincipal.Identity as EncoreIdentity; }
        }

        /// <summary>The signed-in user's company id, or 0 when no EncoreIdentity is signed in.</summary>
        public static int CurrentCompanyId
        {
            get { return CurrentIdentity == null ? 0 : CurrentIdentity.CompanyId; }
        }

        /// <summary>The next identity value of a table, as an IDENTITY(1,1) column gives it.</summary>
        public int NextIdentity(string table)
        {
            int last;
            identities.TryGetValue(table, out last);
            identities[table] = last + 1;
            return last + 1;
        }

        /// <summary>
        /// A copy of every table, each row copied field by field. The identity counters are not
        /// part of it: as in SQL Server, an identity value once handed out is never given again.
        /// </summary>
        public object TakeSnapshot()
        {
            Dictionary<FieldInfo, object> snapshot = new Dictionary<FieldInfo, object>();
            foreach (FieldInfo table in Tables())
            {
                IList rows = (IList)table.GetValue(this);
                IList copy = (IList)Activator.CreateInstance(table.FieldType);
                foreach (object row in rows)
                {
                    copy.Add(row == null || row is string || row.GetType().IsValueType ? row : memberwiseClone.Invoke(row, null));
                }
                snapshot[table] = copy;
            }
            return snapshot;
        }

        /// <summary>Puts every table back as a snapshot holds it; the identity counters keep going.</summary>
        public void RestoreSnapshot(object snapshot)
        {
            foreach (KeyValuePair<FieldInfo, object> table in (Dictionary<FieldInfo, object>)snapshot)
            {
                IList rows = (IList)table.Key.GetValue(this);
                rows.Clear();
                foreach (object row in (IList)table.Value)
                {
                    rows.Add(row);
                }
            }
        }

        private IEnumerable<FieldInfo> Tables()
        {
            foreach (FieldInfo field in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                {
                    yield return field;
                }
            }
        }
    }
}
