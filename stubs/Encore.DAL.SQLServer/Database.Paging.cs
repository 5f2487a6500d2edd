// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): the paging, sorting and text
// matching that the data-access classes of the in-memory database share.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Encore.DAL.SQLServer
{
    public partial class Database
    {
        /// <summary>Orders sort keys: strings ignoring case, any other key by its own order.</summary>
        internal static readonly IComparer<object> SortComparer = Comparer<object>.Create((a, b) =>
            a is string || b is string ? StringComparer.OrdinalIgnoreCase.Compare(a as string, b as string) : Comparer<object>.Default.Compare(a, b));

        /// <summary>True for a sort order starting with "desc" (case ignored): desc, Descending...</summary>
        internal static bool Descending(string sortOrder)
        {
            return sortOrder != null && sortOrder.StartsWith("desc", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The rows of a 1-based page; a page size of 0 or less gives every row.</summary>
        internal static List<T> Page<T>(IEnumerable<T> rows, int page, int pageSize)
        {
            if (pageSize <= 0)
            {
                return rows.ToList();
            }
            long skip = (long)(Math.Max(page, 1) - 1) * pageSize;
            return rows.Skip((int)Math.Min(skip, int.MaxValue)).Take(pageSize).ToList();
        }

        /// <summary>The number of pages of the rows: 0 without rows, 1 for a page size of 0 or less.</summary>
        internal static int PageCount(int count, int pageSize)
        {
            return count == 0 ? 0 : pageSize <= 0 ? 1 : (int)((count + (long)pageSize - 1) / pageSize);
        }

        /// <summary>True when the part is empty or the text contains it (case ignored).</summary>
        internal static bool Contains(string text, string part)
        {
            return string.IsNullOrEmpty(part) || (text != null && text.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }
}
