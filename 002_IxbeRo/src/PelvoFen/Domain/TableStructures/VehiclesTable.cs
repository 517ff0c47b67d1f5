using IxbeRo;

namespace PelvoFen.Domain.TableStructures
{
    public class VehiclesTable : IDbTable
    {
        public bool CanBeTruncated_NoFK
        {
            get { return true; }
        }
        /// <summary>
        /// Static so the table name can be used without an instance; Name returns the same value
        /// for the IDbTable contract.
        /// </summary>
        public static string TableName { get { return "Vehicle"; } }
        public string Name { get { return TableName; } }
        public string[] ColumnList { get { return Columns.ColumnList; } }
        public string PrimaryKeycolumnName { get { return Columns.Id.Name; } }

        public string SelectAllColoumns
        {
            get { return "SELECT * FROM " + TableName; }
        }

        /// <summary>
        /// Currently identical to SelectAllColoumns, so both return every row of the table.
        /// </summary>
        public string SelectAllColumns_PopulateSentToMain
        {
            get
            {
                return this.SelectAllColoumns;
            }
        }

        public string GetDistrictwherecondition(string districtBelogingTo)
        {
            // The district is matched as a prefix of DebitNumber; single quotes are doubled so the
            // value stays inside the SQL literal, and null matches every row.
            return " WHERE DebitNumber LIKE '"+ (districtBelogingTo ?? string.Empty).Replace("'", "''") +"%' ";
        }

        public static class Columns
        {
            #region Class Column Attributes
            public static readonly ITableColumn Id = new TableColumn("Id");
            public static readonly ITableColumn ClientId = new TableColumn("ClientId");
            public static readonly ITableColumn Ssn = new TableColumn("SSN");
            public static readonly ITableColumn SsnL4 = new TableColumn("SSNL4");
            public static readonly ITableColumn LicensePlate = new TableColumn("LicensePlate");
            public static readonly ITableColumn LicenseExpirationMonth = new TableColumn("LicenseExpirationMonth");
            public static readonly ITableColumn LicenseExpirationYear = new TableColumn("LicenseExpirationYear");
            public static readonly ITableColumn Maker = new TableColumn("Maker");
            public static readonly ITableColumn Model = new TableColumn("Model");
            public static readonly ITableColumn Year = new TableColumn("Year");
            public static readonly ITableColumn SalesDate = new TableColumn("SalesDate");
            public static readonly ITableColumn RenewalDate = new TableColumn("RenewalDate");
            public static readonly ITableColumn Vin = new TableColumn("VIN");
            public static readonly ITableColumn RegistrationNumber = new TableColumn("RegistrationNumber");
            public static readonly ITableColumn PlanCode = new TableColumn("PlanCode");
            public static readonly ITableColumn DebitNumber = new TableColumn("DebitNumber");
            public static readonly ITableColumn PageId = new TableColumn("PageId");
            public static readonly ITableColumn PolicyAmount = new TableColumn("PolicyAmount");
            public static readonly ITableColumn PaidAmount = new TableColumn("PaidAmount");
            public static readonly ITableColumn Company = new TableColumn("Company");
            public static readonly ITableColumn TransferToLicensePlate = new TableColumn("TransferToLicensePlate");
            public static readonly ITableColumn TransferToLicenseExpirationMonth = new TableColumn("TransferToLicenseExpirationMonth");
            public static readonly ITableColumn TransferToLicenseExpirationYear = new TableColumn("TransferToLicenseExpirationYear");
            public static readonly ITableColumn PolicyId = new TableColumn("PolicyID");
            public static readonly ITableColumn Installments = new TableColumn("Installments");
            #endregion

            private static string[] _columnList;
            public static string[] ColumnList	
            {
                get
                {
                    // Built once on first access and cached; the order here is the column order
                    // callers receive.
                    return _columnList ?? (_columnList =
                        new[]
                        {
                            Id.Name,
                            ClientId.Name,
                            Ssn.Name,
                            SsnL4.Name,
                            LicensePlate.Name,
                            LicenseExpirationMonth.Name,
                            LicenseExpirationYear.Name,

                            Maker.Name,
                            Model.Name,
                            Year.Name,
                            SalesDate.Name,
                            RenewalDate.Name,
                            Vin.Name,
                            RegistrationNumber.Name,
                            PlanCode.Name,
                            DebitNumber.Name,

                            PageId.Name,
                            PolicyAmount.Name,
                            PaidAmount.Name,
                            Company.Name,

                            TransferToLicensePlate.Name,
                            TransferToLicenseExpirationMonth.Name,
                            TransferToLicenseExpirationYear.Name,
                            PolicyId.Name,
                            Installments.Name,
                        });
                }
            }

        }
    }
}
