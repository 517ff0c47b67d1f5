using System;
using System.Collections.Generic;
using System.Linq;

namespace SyraRix.Activities
{
    /// <summary>
    /// Builds the vehicle list SQL from the filter fields. Each setter rebuilds the query and may
    /// raise QueryChange.
    /// </summary>
    public class VehicleQuerySpec
    {
        private DateTime? _startDate;
        private DateTime? _endDate;

        private const string Select = "SELECT v.*, c.FirstName, c.Paternal, c.MiddleNameInitial, c.Maternal, p.PageNumber";
        private const string From = " FROM Vehicle v INNER JOIN Client c ON v.ClientId = c.Id INNER JOIN Page p ON v.PageId = p.PageId";
        private const string InitialSort = " ORDER BY c.Paternal";
        /// <summary>
        /// The starting query matches the default sort with no filters, so it is valid before any
        /// setter runs.
        /// </summary>
        private string _query = Select + From + InitialSort;

        public event Action<string> QueryChange;

        public VehicleQuerySpec()
        {
            NotifyOnChange = true;
        }

        private string _firstName = "";
        public string FirstName
        {
            get { return _firstName; }
            set
            {
                _firstName = value;
                UpdateQuery();
            }
        }

        private string _lastName = "";
        public string LastName
        {
            get { return _lastName; }
            set
            {
                _lastName = value;
                UpdateQuery();
            }
        }

        private string _socialSecurityNumber = "";
        public string SocialSecurityNumber
        {
            get { return _socialSecurityNumber; }
            set
            {
                _socialSecurityNumber = value;
                UpdateQuery();
            }
        }

        private string _licensePlate = "";
        public string LicensePlate
        {
            get { return _licensePlate; }
            set
            {
                _licensePlate = value;
                UpdateQuery();
            }
        }

        public DateTime? StartDate
        {
            get { return _startDate; }
            set
            {
                _startDate = value;
                UpdateQuery();
            }
        }

        public DateTime? EndDate
        {
            get { return _endDate; }
            set
            {
                _endDate = value;
                UpdateQuery();
            }
        }

        private string _sort = "c.Paternal";
        public string Sort
        {
            get { return _sort; }
            set
            {
                _sort = value;
                UpdateQuery();
            }
        }

        public string Query
        {
            get { return _query; }
            private set
            {
                // An unchanged query raises nothing, so re-setting the same filter value does not
                // reload the list.
                if (_query == value) return;
                _query = value;
                // While NotifyOnChange is false, changes are only stored. NotifyChanges then
                // raises the current query once.
                if (NotifyOnChange)
                {
                    QueryChange.RaiseIfNotNull(_query);
                }
            }
        }

        private void UpdateQuery()
        {
            var query = Select + From;
            var constraints = new List<string>();
            if (!string.IsNullOrWhiteSpace(FirstName))
            {
                // A case-insensitive prefix match on the first name. Single quotes are doubled to
                // keep the SQL literal closed, e.g. O'Neil becomes o''neil.
                constraints.Add("lower(c.FirstName) LIKE ('" + FirstName.ToLower().Replace("'", "''") + "%')");
            }

            if (!string.IsNullOrWhiteSpace(LastName))
            {
                constraints.Add("lower(c.Paternal) LIKE ('" + LastName.ToLower().Replace("'", "''") + "%')");
            }

            if (!string.IsNullOrWhiteSpace(SocialSecurityNumber))
            {
                // The digits typed match anywhere in the number, its dashes left out.
                constraints.Add("replace(v.SSN, '-', '') LIKE ('%" + SocialSecurityNumber.Replace("'", "''") + "%')");
            }

            if (!string.IsNullOrWhiteSpace(LicensePlate))
            {
                // The plate matches anywhere in the value, unlike the names, which must match from
                // the start.
                constraints.Add("lower(v.LicensePlate) LIKE ('%" + LicensePlate.ToLower().Replace("'", "''") + "%')");
            }

            if (_startDate.HasValue)
            {
                // Compares whole months as year*12+month, ignoring the day. For example, March
                // 2024 is 24291. Both bounds are inclusive.
                constraints.Add(string.Format("v.LicenseExpirationYear * 12 + v.LicenseExpirationMonth >= {0} * 12 + {1}",
                                              _startDate.Value.Year, _startDate.Value.Month));
            }

            if (_endDate.HasValue)
            {
                constraints.Add(string.Format("v.LicenseExpirationYear * 12 + v.LicenseExpirationMonth <= {0} * 12 + {1}",
                                              _endDate.Value.Year, _endDate.Value.Month));
            }

            if (constraints.Any())
            {
                query += " WHERE " + String.Join(" AND ", constraints);
            }

            // A blank sort leaves the rows unordered.
            if (!string.IsNullOrWhiteSpace(_sort))
            {
                query += " ORDER BY " + _sort;
            }
            Query = query;
        }

        public bool NotifyOnChange { get; set; }

        public void NotifyChanges()
        {
            QueryChange.RaiseIfNotNull(Query);
        }
    }
}
