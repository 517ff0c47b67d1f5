using System;
using System.Collections.Generic;

namespace IxbeRo.Domain {
    /// <summary>
    /// Due-date status filters for search. Page searches always test the page's worst multiplier;
    /// policy searches test the original or current multiplier.
    /// </summary>
    public class PolicyStatus {
         public static readonly PolicyStatus All;
         public static readonly PolicyStatus Original_Arrears;
         public static readonly PolicyStatus Original_OneMonthBehind;
         public static readonly PolicyStatus Original_PaidUp;
         public static readonly PolicyStatus Original_PaidAhead;
         public static readonly PolicyStatus Current_Arrears;
         public static readonly PolicyStatus Current_OneMonthBehind;
         public static readonly PolicyStatus Current_PaidUp;
         public static readonly PolicyStatus Current_PaidAhead;
         public string IconPath { get { return _iconPath;}}
        public string StatusText { get { return _statusText; } }
        /// <summary>
        /// Wheat marks the filters on the original multiplier and LightBlue those on the current
        /// one.
        /// </summary>
        public System.Drawing.Color BackgroundColor {
            get { return _backgroundColor; }
        }

        string ConditionIfSearchingForPage {
            get { return _conditionIfSearchingForPage; }
        }

        string ConditionIfSearchingForPolicy {
            get { return _conditionIfSearchingForPolicy; }
        }

        static PolicyStatus() {
            All = new PolicyStatus(string.Empty, "All", System.Drawing.Color.White, string.Empty, string.Empty);
            // A multiplier of 2 or more is two or more months behind, 1 is one month behind, 0 is
            // up to date and below 0 is paid ahead.
            Original_Arrears = new PolicyStatus("Red.png", "O -2 DLP", System.Drawing.Color.Wheat, WorstDLPMultColumn + ">= 2", (OriginalDLPMultColumn + ">= 2"));
            Original_OneMonthBehind = new PolicyStatus("Yellow.png", "O -1 DLP", System.Drawing.Color.Wheat, WorstDLPMultColumn + "= 1", OriginalDLPMultColumn + "= 1");
            Original_PaidUp = new PolicyStatus("Green.png", "O = DLP", System.Drawing.Color.Wheat, WorstDLPMultColumn + "= 0", OriginalDLPMultColumn + "= 0");
            Original_PaidAhead = new PolicyStatus("Blue.png", "O > DLP", System.Drawing.Color.Wheat, WorstDLPMultColumn + "< 0", OriginalDLPMultColumn + "< 0");
            Current_Arrears = new PolicyStatus("Red.png", "C -2 DLP", System.Drawing.Color.LightBlue, WorstDLPMultColumn + ">= 2", CurrentDLPMultColumn+ ">= 2");
            Current_OneMonthBehind = new PolicyStatus("Yellow.png", "C -1 DLP", System.Drawing.Color.LightBlue, WorstDLPMultColumn + "= 1", CurrentDLPMultColumn + "= 1");
            Current_PaidUp = new PolicyStatus("Green.png", "C = DLP", System.Drawing.Color.LightBlue, WorstDLPMultColumn + "= 0", CurrentDLPMultColumn + "= 0");
            Current_PaidAhead = new PolicyStatus("Blue.png", "C > DLP", System.Drawing.Color.LightBlue, WorstDLPMultColumn + "< 0", CurrentDLPMultColumn + "< 0");

            // The order here is the order callers get, with the current filters before the
            // original ones.
            StatusList = new List<PolicyStatus>();
            StatusList.Add(All);
            StatusList.Add(Current_Arrears);
            StatusList.Add(Current_OneMonthBehind);
            StatusList.Add(Current_PaidUp);
            StatusList.Add(Current_PaidAhead);
            StatusList.Add(Original_Arrears);
            StatusList.Add(Original_OneMonthBehind);
            StatusList.Add(Original_PaidUp);
            StatusList.Add(Original_PaidAhead);
        }
                
        /// <summary>
        /// Declared after the static constructor; static constructors still run before any member
        /// is used, so StatusList is filled first.
        /// </summary>
        public static readonly System.Collections.Generic.List<PolicyStatus> StatusList;

        static string OriginalDLPMultColumn {
            get {
                if(string.IsNullOrEmpty(_originalDLPCol)) {
                    var originalDLPColumn = new System.Text.StringBuilder(PolicyTable.TableName);
                    originalDLPColumn.Append(".")
                        .Append(PolicyTable.Columns.OrigDLPMult.Name);
                    _originalDLPCol = originalDLPColumn.ToString();
                }
                return _originalDLPCol;
            }
        }

        static string CurrentDLPMultColumn {
            get {
                if (string.IsNullOrEmpty(_curDLPCol)) {
                    var curDLPColumn = new System.Text.StringBuilder(PolicyTable.TableName);
                    curDLPColumn.Append(".")
                        .Append(PolicyTable.Columns.CurDLPMult.Name);
                    _curDLPCol = curDLPColumn.ToString();
                }
                return _curDLPCol;
            }
        }

        /// <summary>
        /// Takes the page table, not the policy table, so page searches filter on the page's worst
        /// multiplier.
        /// </summary>
        static string WorstDLPMultColumn {
            get {
                if (string.IsNullOrEmpty(_worstDLPColumn)) {
                    var worstDLPColumn = new System.Text.StringBuilder(PageTable.TableName);
                    worstDLPColumn.Append(".")
                        .Append(PageTable.Columns.WorstDLPMult.Name);
                    _worstDLPColumn = worstDLPColumn.ToString();
                }
                return _worstDLPColumn;
            }
        }

        static string _originalDLPCol;
        static string _curDLPCol;
        static string _worstDLPColumn;

        private string _iconPath;
        private string _statusText;
        private System.Drawing.Color _backgroundColor;
        private string _conditionIfSearchingForPage;
        private string _conditionIfSearchingForPolicy;

        /// <summary>
        /// Matches the status text regardless of case; returns null when nothing matches, and a
        /// null text throws.
        /// </summary>
        public static PolicyStatus GetPolicyStatus(string text) {
            return StatusList.Find(status => status.StatusText.ToUpper() == text.ToUpper());
        }

        public string GetSearchConditionBy (SearchFor searchingFor) {
            return searchingFor == SearchFor.Page ? ConditionIfSearchingForPage : ConditionIfSearchingForPolicy;
        }

        private PolicyStatus(string iconPath, string text, System.Drawing.Color bkcolor, string conditionIfSearchingForPage, string conditionIfSearchingForPolicy) {
            this._iconPath = iconPath;
            this._statusText = text;
            this._backgroundColor = bkcolor;
            this._conditionIfSearchingForPage = conditionIfSearchingForPage;
            this._conditionIfSearchingForPolicy = conditionIfSearchingForPolicy;
        }
    }
}
