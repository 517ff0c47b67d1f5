using System.Collections.Generic;

namespace SyraRix.Activities
{
    /// <summary>
    /// One list row: the database row id plus the raw columns from the list query.
    /// </summary>
    public class VehicleDto
    {
        public long AndroidId { get; set; }

        /// <summary>
        /// Joins the name parts with spaces and skips blank ones. The middle initial gets a period,
        /// e.g. Ana, M, Ruiz, "" gives "Ana M. Ruiz".
        /// </summary>
        public string FullName
        {
            get
            {
                var firstName = Data["FirstName"].ToString();
                var mi = Data["MiddleNameInitial"].ToString();
                var pas = Data["Paternal"].ToString();
                var mat = Data["Maternal"].ToString();
                var fullname = firstName;
                if (!string.IsNullOrWhiteSpace(mi))
                {
                    fullname = fullname + " " + mi + ".";
                }
                if (!string.IsNullOrWhiteSpace(pas))
                {
                    fullname = fullname + " " + pas;
                }
                if (!string.IsNullOrWhiteSpace(mat))
                {
                    fullname = fullname + " " + mat;
                }
                return fullname;
            }
        }

        /// <summary>
        /// This is UI state only; the adapter keeps it in step with ExpandedPosition.
        /// </summary>
        public bool IsExpanded { get; set; }

        public Dictionary<string, object> Data { get; set; }
    }
}
