using Mono.Data.Sqlite;
using IxbeRo;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;

namespace PelvoFen.Domain.Calculator
{
    public class DBTransactions
    {
        private const string TAG = "DBTransactions/";

        /// <summary>
        /// Doubles single quotes so that a value can sit inside a quoted SQL literal; null passes
        /// through as null.
        /// </summary>
        private static string escapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public static List<string> getAllMenuDesc()
        {
            try
            {
                string query = string.Format("Select * From {0}", MenuTable.TableName);
                return getData(query, MenuTable.Columns.Desc.Name);
            }
            catch (Exception ex)
            {
                Console.WriteLine("getAllMenuItem - " + ex.ToString());

                return null;
            }
        }

        /// <summary>
        /// Returns the age the selected product is priced on. Only when the product maps to exactly
        /// one AgeCalcMethod is that method used; with none or several, the plain age is returned.
        /// </summary>
        public static int AgeMethod(Person insured)
        {
            StringBuilder strQuery = new StringBuilder();
            strQuery.AppendFormat("Select Distinct AgeCalcMethod From Products AS p Inner Join PlanControl AS pc ");
            strQuery.AppendFormat(string.Format("On pc.ProdId = p.ProdId Where Upper(p.[{0}]) = Upper('{1}')", ProductsTable.Columns.Desc.Name, escapeSql(insured.ProductDescSelected)));
            List<string> ageMethod = getData(strQuery.ToString(), "AgeCalcMethod");
            int age = insured.Age;
            if (ageMethod.Count == 1)
            {
                switch (ageMethod[0])
                {
                    case "A":
                        age = insured.Age;
                        break;
                    case "N":
                        age = insured.AgeAtNearestBDay;
                        break;
                    // Method F uses the combined age, as the SQL rules do.
                    case "F":
                        age = insured.CombinedAge;
                        break;
                }
            }

            return age;
        }

        /// <summary>
        /// Appends the plan-control filters on age, smoker, gender and spouse eligibility to a
        /// query that joins PlanControl as "pc". The caller must end its text with "And " before
        /// calling.
        /// </summary>
        private static void applyRules(ref StringBuilder strQuery, Person insured)
        {
            // These rules complete a WHERE clause that the caller has left open with "And". The
            // CASE picks the age this plan is priced on, and a plan whose AgeCalcMethod is not N,
            // A or F never matches, because CASE gives NULL and BETWEEN NULL is not true.
            strQuery.AppendFormat(" Case pc.AgeCalcMethod When '{0}' Then {1} ", "N", insured.AgeAtNearestBDay);
            strQuery.AppendFormat(" When '{0}' Then {1} ", "A", insured.Age);
            strQuery.AppendFormat(" When '{0}' Then {1} End ", "F", insured.CombinedAge);
            strQuery.AppendFormat(" Between pc.{0} And pc.{1} ", PlanControlTable.Columns.FromAge.Name, PlanControlTable.Columns.ToAge.Name);
            // 'A' in the smoker and gender columns means the plan accepts any value, so both the
            // wildcard rows and the rows for the applicant's own value pass.
            strQuery.AppendFormat(" And Upper(pc.{0}) in ('A', '{1}')", PlanControlTable.Columns.Smoker.Name, escapeSql(insured.SmokerAbbr.ToUpper()));
            strQuery.AppendFormat(" And Upper(pc.{0}) in ('A', '{1}')", PlanControlTable.Columns.Gender.Name, escapeSql(insured.GenderAbbr.ToUpper()));

            // Plans marked IsManco are offered only when a spouse is involved, either to the
            // spouse or to a principal who has one. A single applicant sees only plans with
            // IsManco = 'False'.
            if (insured.InsuredType == InsuredType.Spouse || (insured.InsuredType == InsuredType.Principal && insured.HasSpouse))
            {
                strQuery.AppendFormat(" And pc.{0} in ('True', 'False') ", PlanControlTable.Columns.IsManco.Name);
            }
            else
            {
                strQuery.AppendFormat(" And pc.{0} = 'False' ", PlanControlTable.Columns.IsManco.Name);
            }
        }

        /// <summary>
        /// Returns the id of the first menu whose description matches without regard to case, or 0
        /// when there is none or the query fails.
        /// </summary>
        public static int getMenuIdByDesc(string menuDesc)
        {
            try
            {
                int menuId = 0;

                string query = string.Format("Select {0} From {1} Where Upper({2}) = '{3}'", MenuTable.Columns.MenuId.Name, MenuTable.TableName, MenuTable.Columns.Desc.Name, escapeSql(menuDesc.ToUpper()));
                var dbConnect = new Connections(LocalCommon.DB_PATH_AND_NAME);
                var ret = dbConnect.ExecReader(query);

                while (ret.Read())
                {
                    // A direct cast to int throws when the provider returns the column as a long,
                    // and the method then returns 0.
                    menuId = (int)ret[MenuTable.Columns.MenuId.Name];
                    break;
                }
                dbConnect.CloseDB();


                return menuId;
            }
            catch (Exception ex)
            {
                Console.WriteLine("DBTransactions/getMenuIdByDesc - " + ex.ToString());

                return 0;
            }
        }

        /// <summary>
        /// Lists the product names for the selected menu that the applicant qualifies for, then
        /// removes family and couple products the household cannot take.
        /// </summary>
        public static List<string> getAllProductsDesc(Person insured)
        {
            try
            {
                StringBuilder strQuery = new StringBuilder();
                strQuery.AppendFormat("Select Distinct(p.[{0}]) From {1} As p Inner Join {2} as pc ", ProductsTable.Columns.Desc.Name, ProductsTable.TableName, PlanControlTable.TableName);
                strQuery.AppendFormat("On pc.{0} = p.{1} ", PlanControlTable.Columns.ProdId.Name, ProductsTable.Columns.ProdId.Name);
                strQuery.AppendFormat("Where p.{0} = {1} And ", ProductsTable.Columns.MenuId.Name, insured.MenuIdSelected);
                applyRules(ref strQuery, insured);

                List<string> prod1 = getData(strQuery.ToString(), ProductsTable.Columns.Desc.Name);

                // A principal without a spouse can never take Family Plan. Otherwise the couple is
                // found by gender among the non-child insureds, and Family Plan stays listed only
                // while the principal is 15 to 70 and the spouse 18 to 45 at nearest birthday,
                // bounds included.
                if (insured.InsuredType == InsuredType.Principal && !insured.HasSpouse)
                {
                    prod1.Remove("Family Plan");
                }
                else
                {
                    Person principal;
                    Person spouse = null;
                    // The male is treated as principal and the female as spouse, whichever of them
                    // is the applicant. FirstOrDefault gives null when no partner of the other
                    // gender is listed, and that drops Family Plan.
                    if (insured.GenderAbbr.Equals("M"))
                    {
                        principal = insured;
                        spouse = insured.InsuredsList.Where(P => P.GenderAbbr == "F" && P.InsuredType != InsuredType.Child).FirstOrDefault();
                    }
                    else
                    {
                        spouse = insured;
                        principal = insured.InsuredsList.Where(P => P.GenderAbbr == "M" && P.InsuredType != InsuredType.Child).FirstOrDefault();
                    }

                    if (principal == null || spouse == null)
                    {
                        prod1.Remove("Family Plan");
                    }
                    else
                    {
                        int principal_age = principal.AgeAtNearestBDay;
                        if (principal_age > 70 || principal_age < 15)
                        {
                            prod1.Remove("Family Plan");
                        }
                        else
                        {
                            int spouse_age = spouse.AgeAtNearestBDay;
                            if (spouse_age > 45 || spouse_age < 18)
                            {
                                prod1.Remove("Family Plan");
                            }
                        }
                    }
                }

                // For these cancer menus the Couple and Family products are removed unless the
                // applicant has a spouse. List.Remove does nothing when the name is absent.
                if (insured.MenuDescSelected.Equals("CANCER", StringComparison.OrdinalIgnoreCase) ||
                    insured.MenuDescSelected.Equals("1ST DIAG. CANCER", StringComparison.OrdinalIgnoreCase) ||
                    insured.MenuDescSelected.Equals("RADIOTHERAPY", StringComparison.OrdinalIgnoreCase))
                {
                    if (!insured.HasSpouse)
                    {
                        prod1.Remove("Couple");
                        prod1.Remove("Family");
                    }
                }

                return prod1;
            }
            catch (Exception ex)
            {
                Console.WriteLine("DBTransactions/getMenuIdByDesc - " + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Lists the plan-control short descriptions for the selected product that are flagged for
        /// display and pass the applicant's rules.
        /// </summary>
        public static List<string> getAllPlanControlDesc(Person insured)
        {
            try
            {
                StringBuilder strQuery = new StringBuilder();
                strQuery.AppendFormat("Select Distinct(pc.{0}) As [Desc] From {1} AS p Inner Join {2} AS pc ", PlanControlTable.Columns.SmallDesc.Name, ProductsTable.TableName, PlanControlTable.TableName);
                strQuery.AppendFormat("On pc.{0} = p.{1} ", PlanControlTable.Columns.ProdId.Name, ProductsTable.Columns.ProdId.Name);
                strQuery.AppendFormat("Where p.{0} = {1} And Upper(p.[{2}]) = '{3}' And ", ProductsTable.Columns.MenuId.Name, insured.MenuIdSelected, ProductsTable.Columns.Desc.Name, escapeSql(insured.ProductDescSelected.ToUpper()));
                strQuery.AppendFormat("pc.{0} = 'True' And ", PlanControlTable.Columns.DisplayDesc);
                applyRules(ref strQuery, insured);

                return getData(strQuery.ToString(), "Desc");
            }
            catch (Exception ex)
            {
                Console.WriteLine("DBTransactions/getAllPlanControlDesc - " + ex.ToString());
                return null;
            }
        }

        public static List<string> getFaceValues(string value)
        {
            try
            {
                string query = "Select [FaceVal] From FaceValues Where FaceCode = '" + escapeSql(value) + "'";

                return getData(query, FaceValuesTable.Columns.FaceVal.Name);
            }
            catch (Exception ex)
            {
                Console.WriteLine("DBTransactions/getFaceValues - " + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Face values are matched on the plan's control code, ignoring case; the string overload
        /// above matches the code exactly.
        /// </summary>
        public static List<string> getFaceValues(Plan plan)
        {
            try
            {
                string query = string.Format("Select {0} From {1} Where Upper({2}) = '{3}'", FaceValuesTable.Columns.FaceVal.Name, FaceValuesTable.TableName, FaceValuesTable.Columns.FaceCode.Name, escapeSql(plan.ControlCode.ToUpper()));

                return getData(query, FaceValuesTable.Columns.FaceVal.Name);
            }
            catch (Exception ex)
            {
                Console.WriteLine("DBTransactions/getFaceValues - " + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Runs a query and returns one column of every row as text. It returns null on any error,
        /// which callers must handle separately from an empty list.
        /// </summary>
        public static List<string> getData(string query, string returnCol)
        {
            try
            {
                Connections dbConnect;

                List<string> data = new List<string>();

                dbConnect = new Connections(LocalCommon.DB_PATH_AND_NAME);

                var ret = dbConnect.ExecReader(query);
                while (ret.Read())
                {
                    data.Add(ret[returnCol].ToString());
                }

                dbConnect.CloseDB();
                return data;
            }
            catch (Exception ex)
            {
                Console.WriteLine("DBTransactions/getData - " + ex.ToString());

                return null;
            }
        }

        /// <summary>
        /// Fills the basic rate and unit for a plan-control description; when nothing matches, both
        /// refs are left unchanged.
        /// </summary>
        public void getBasicRateAndUnit(Insured insured, string planControlSmallDesc, ref decimal basicRate, ref int unit)
        {
            try
            {
                StringBuilder strQuery = new StringBuilder();
                strQuery.AppendFormat("Select pr.{0}, pr.{1} From {2} AS pc Inner Join {3} As pr ", PlanRateTable.Columns.BasicRate.Name, PlanRateTable.Columns.Unit.Name, PlanControlTable.TableName, PlanRateTable.TableName);
                strQuery.AppendFormat("On pr.{0} = pc.{1} Where Upper(pc.{2}) = Upper('{3}') ", PlanRateTable.Columns.ControlCode.Name, PlanControlTable.Columns.ControlCode.Name, PlanControlTable.Columns.SmallDesc.Name, escapeSql(planControlSmallDesc.ToUpper()));
                strQuery.AppendFormat("And pr.Age In (999, {0}) And Upper(pr.Gender) In ('A', '{1}') ", insured.Age, escapeSql(insured.Gender.ToUpper()));
                strQuery.AppendFormat("And pr.{0} In ('A', '{1}') ", PlanRateTable.Columns.Smoker.Name, escapeSql(insured.Smoker.ToUpper()));

                Connections dbConnect = new Connections(LocalCommon.DB_PATH_AND_NAME);
                var ret = dbConnect.ExecReader(strQuery.ToString());

                // Only the first matching row is read, so with several matches (a specific age and
                // 999, say) the result depends on row order.
                while (ret.Read())
                {
                    basicRate = decimal.Parse(ret[PlanRateTable.Columns.BasicRate.Name].ToString());
                    unit = int.Parse(ret[PlanRateTable.Columns.Unit.Name].ToString());
                    break;
                }

                dbConnect.CloseDB();

            }
            catch (Exception ex)
            {
                Console.WriteLine("DBTransactions/getBasicRate - " + ex.ToString());
                // On any failure the rate and unit are reset to 0, so callers see 0 and not a
                // stale value; the other ref outputs keep whatever they held before.
                basicRate = 0;
                unit = 0;
            }
        }

        /// <summary>
        /// Looks up the rate row for the applicant's selected plan control and fills the rate,
        /// unit, service fee and plan code from the first match; when nothing matches, the refs are
        /// left unchanged.
        /// </summary>
        public void getBasicRateAndUnit(Person insured, ref decimal basicRate, ref int unit, ref decimal service_fee, ref string planCode)
        {
            try
            {
                StringBuilder strQuery = new StringBuilder();
                strQuery.AppendFormat("Select pr.{0}, pr.{1}, pr.{2}, pr.{3}, pr.{4} From {5} AS pc Inner Join {6} As pr ", PlanRateTable.Columns.BasicRate.Name, PlanRateTable.Columns.Unit.Name, PlanRateTable.Columns.MonthlyFactor.Name, PlanRateTable.Columns.ServiceFee.Name, PlanRateTable.Columns.PlanCode.Name, PlanControlTable.TableName, PlanRateTable.TableName);
                strQuery.AppendFormat("On pr.{0} = pc.{1} Where Upper(pc.{2}) = Upper('{3}') And ", PlanRateTable.Columns.ControlCode.Name, PlanControlTable.Columns.ControlCode.Name, PlanControlTable.Columns.SmallDesc.Name, escapeSql(insured.PlanControlDescSelected.ToUpper()));
                strQuery.AppendFormat("Upper(pr.{0}) in ('A', '{1}') And Upper(pr.{2}) in ('A', '{3}') And ", PlanRateTable.Columns.Smoker.Name, escapeSql(insured.SmokerAbbr), PlanRateTable.Columns.Gender.Name, escapeSql(insured.GenderAbbr));
                // The age of 999 marks a rate that applies at every age. The age compared against
                // is picked per plan by AgeCalcMethod: N is the age at nearest birthday, A is the
                // plain age and F is the combined age. Any other method matches only 999 rows,
                // because the CASE then yields NULL.
                strQuery.AppendFormat("pr.{0} in (999, (Case pc.AgeCalcMethod When '{1}' Then {2} ", PlanRateTable.Columns.Age.Name, "N", insured.AgeAtNearestBDay);
                strQuery.AppendFormat(" When '{0}' Then {1} ", "A", insured.Age);
                strQuery.AppendFormat(" When '{0}' Then {1} End)) ", "F", insured.CombinedAge);

                // For whole life above a face value of 10000, the rate is pinned to control code
                // 01203; at 10000 or less no code filter is added, and the first matching row
                // wins.
                if (insured.PlanControlDescSelected.ToUpper().Equals("WHOLE LIFE") && insured.FaceValueSelected > 10000)
                {
                    strQuery.AppendFormat(" And pr.{0} = '{1}' ", PlanRateTable.Columns.ControlCode.Name, "01203");
                }

                Connections dbConnect = new Connections(LocalCommon.DB_PATH_AND_NAME);
                var ret = dbConnect.ExecReader(strQuery.ToString());

                while (ret.Read())
                {
                    // A monthly factor of 1 keeps the stored rate. Otherwise the rate is
                    // multiplied by the factor and rounded to 4 decimals.
                    decimal monthlyFactor = decimal.Parse(ret[PlanRateTable.Columns.MonthlyFactor.Name].ToString());
                    if (monthlyFactor == 1)
                    {
                        basicRate = decimal.Parse(ret[PlanRateTable.Columns.BasicRate.Name].ToString());
                    }
                    else
                    {
                        basicRate = Math.Round(decimal.Parse(ret[PlanRateTable.Columns.BasicRate.Name].ToString()) * monthlyFactor, 4);
                    }

                    unit = int.Parse(ret[PlanRateTable.Columns.Unit.Name].ToString());
                    service_fee = decimal.Parse(ret[PlanRateTable.Columns.ServiceFee.Name].ToString());
                    planCode = ret[PlanRateTable.Columns.PlanCode.Name].ToString();
                    break;
                }

                dbConnect.CloseDB();
            }
            catch (Exception ex)
            {
                Console.WriteLine("DBTransactions/getBasicRate - " + ex.ToString());
                basicRate = 0;
                unit = 0;
            }
        }

        public void getBasicRateAndUnit(Person insured, ref decimal basicRate, ref int unit, ref decimal service_fee)
        {
            try
            {
                StringBuilder strQuery = new StringBuilder();
                strQuery.AppendFormat("Select pr.{0}, pr.{1}, pr.{2}, pr.{3}, pr.{4} From {5} AS pc Inner Join {6} As pr ", 
                                        PlanRateTable.Columns.BasicRate.Name, 
                                        PlanRateTable.Columns.Unit.Name, 
                                        PlanRateTable.Columns.MonthlyFactor.Name, 
                                        PlanRateTable.Columns.ServiceFee.Name, 
                                        PlanRateTable.Columns.PlanCode.Name, 
                                        PlanControlTable.TableName, 
                                        PlanRateTable.TableName);
                strQuery.AppendFormat("On pr.{0} = pc.{1} Where Upper(pc.{2}) = Upper('{3}') And ", 
                                        PlanRateTable.Columns.ControlCode.Name, 
                                        PlanControlTable.Columns.ControlCode.Name, 
                                        PlanControlTable.Columns.SmallDesc.Name, 
                                        escapeSql(insured.PlanControlDescSelected.ToUpper()));
                strQuery.AppendFormat("Upper(pr.{0}) in ('A', '{1}') And Upper(pr.{2}) in ('A', '{3}') And ", 
                                        PlanRateTable.Columns.Smoker.Name, 
                                        escapeSql(insured.SmokerAbbr), 
                                        PlanRateTable.Columns.Gender.Name, 
                                        escapeSql(insured.GenderAbbr));
                strQuery.AppendFormat("pr.{0} in (999, (Case pc.AgeCalcMethod When '{1}' Then {2} ", 
                                        PlanRateTable.Columns.Age.Name, 
                                        "N", 
                                        insured.AgeAtNearestBDay);
                strQuery.AppendFormat(" When '{0}' Then {1} ", 
                                        "A", 
                                        insured.Age);
                strQuery.AppendFormat(" When '{0}' Then {1} End)) ", 
                                        "F", 
                                        insured.CombinedAge);

                if (insured.PlanControlDescSelected.ToUpper().Equals("WHOLE LIFE") && insured.FaceValueSelected > 10000)
                {
                    strQuery.AppendFormat(" And pr.{0} = '{1}' ", 
                                            PlanRateTable.Columns.PlanCode.Name, 
                                            "01203");
                }

                Connections dbConnect = new Connections(LocalCommon.DB_PATH_AND_NAME);
                var ret = dbConnect.ExecReader(strQuery.ToString());

                while (ret.Read())
                {
                    decimal monthlyFactor = decimal.Parse(ret[PlanRateTable.Columns.MonthlyFactor.Name].ToString());
                    if (monthlyFactor == 1)
                    {
                        basicRate = decimal.Parse(ret[PlanRateTable.Columns.BasicRate.Name].ToString());
                    }
                    else
                    {
                        basicRate = Math.Round(decimal.Parse(ret[PlanRateTable.Columns.BasicRate.Name].ToString()) * monthlyFactor, 4);
                    }

                    unit = int.Parse(ret[PlanRateTable.Columns.Unit.Name].ToString());
                    service_fee = decimal.Parse(ret[PlanRateTable.Columns.ServiceFee.Name].ToString());
                    break;
                }

                dbConnect.CloseDB();
            }
            catch (Exception ex)
            {
                Console.WriteLine("DBTransactions/getBasicRate - " + ex.ToString());
                basicRate = 0;
                unit = 0;
            }
        }

        /// <summary>
        /// Same lookup as getBasicRateAndUnit, and also returns the accidental death, waiver and DI
        /// rider rates, each scaled by the same monthly factor.
        /// </summary>
        public void getBasicRateAndUnitAndRiders(Person insured, ref decimal basicRate, ref int unit, ref decimal service_fee, ref decimal accDeathPrem, ref decimal waiverPrem, ref decimal diRate)
        {
            try
            {
                StringBuilder strQuery = new StringBuilder();
                strQuery.AppendFormat("Select pr.{0}, pr.{1}, pr.{2}, pr.{3}, pr.{4}, pr.{5}, pr.{6} From {7} AS pc Inner Join {8} As pr ", PlanRateTable.Columns.BasicRate.Name, PlanRateTable.Columns.Unit.Name, PlanRateTable.Columns.MonthlyFactor.Name, PlanRateTable.Columns.AccDeathPrem.Name, PlanRateTable.Columns.WaiverPrem.Name, PlanRateTable.Columns.DIRate.Name, PlanRateTable.Columns.ServiceFee.Name, PlanControlTable.TableName, PlanRateTable.TableName);
                strQuery.AppendFormat("On pr.{0} = pc.{1} Where Upper(pc.{2}) = Upper('{3}') And ", PlanRateTable.Columns.ControlCode.Name, PlanControlTable.Columns.ControlCode.Name, PlanControlTable.Columns.SmallDesc.Name, escapeSql(insured.PlanControlDescSelected.ToUpper()));
                // A plan marked IsManco is rated on the couple's combined smoker code instead of
                // the applicant's own.
                strQuery.AppendFormat("Upper(pr.{0}) in ('A', '{1}') And Upper(pr.{2}) in ('A', '{3}') And ", PlanRateTable.Columns.Smoker.Name, escapeSql(insured.GetPlan.IsManco ? insured.CombineSmokerAbbr : insured.SmokerAbbr), PlanRateTable.Columns.Gender.Name, escapeSql(insured.GenderAbbr));
                strQuery.AppendFormat("pr.{0} in (999, (Case pc.AgeCalcMethod When '{1}' Then {2} ", PlanRateTable.Columns.Age.Name, "N", insured.AgeAtNearestBDay);
                strQuery.AppendFormat(" When '{0}' Then {1} ", "A", insured.Age);
                strQuery.AppendFormat(" When '{0}' Then {1} End)) ", "F", insured.CombinedAge);

                if (insured.PlanControlDescSelected.ToUpper().Equals("WHOLE LIFE") && insured.FaceValueSelected > 10000)
                {
                    // This overload and the one below filter on the text '01203', as the
                    // overloads that return only rates do.
                    strQuery.AppendFormat(" And pr.{0} = '{1}' ", PlanRateTable.Columns.ControlCode.Name, "01203");
                }

                Connections dbConnect = new Connections(LocalCommon.DB_PATH_AND_NAME);
                var ret = dbConnect.ExecReader(strQuery.ToString());

                while (ret.Read())
                {
                    // A monthly factor of 1 means the stored rates are used as they are. Any other
                    // factor scales each rate and rounds it to 4 decimals, e.g. a rate of 12.5
                    // with factor 0.0875 gives 1.09375, which rounds to 1.0938.
                    decimal monthlyFactor = decimal.Parse(ret[PlanRateTable.Columns.MonthlyFactor.Name].ToString());
                    if (monthlyFactor == 1)
                    {
                        basicRate = decimal.Parse(ret[PlanRateTable.Columns.BasicRate.Name].ToString());
                        accDeathPrem = decimal.Parse(ret[PlanRateTable.Columns.AccDeathPrem.Name].ToString());
                        waiverPrem = decimal.Parse(ret[PlanRateTable.Columns.WaiverPrem.Name].ToString());
                        diRate = decimal.Parse(ret[PlanRateTable.Columns.DIRate.Name].ToString());
                    }
                    else
                    {
                        basicRate = Math.Round(decimal.Parse(ret[PlanRateTable.Columns.BasicRate.Name].ToString()) * monthlyFactor, 4);
                        accDeathPrem = Math.Round(decimal.Parse(ret[PlanRateTable.Columns.AccDeathPrem.Name].ToString()) * monthlyFactor, 4);
                        waiverPrem = Math.Round(decimal.Parse(ret[PlanRateTable.Columns.WaiverPrem.Name].ToString()) * monthlyFactor, 4);
                        diRate = Math.Round(decimal.Parse(ret[PlanRateTable.Columns.DIRate.Name].ToString()) * monthlyFactor, 4);
                    }


                    unit = int.Parse(ret[PlanRateTable.Columns.Unit.Name].ToString());
                    service_fee = decimal.Parse(ret[PlanRateTable.Columns.ServiceFee.Name].ToString());

                    break;
                }

                dbConnect.CloseDB();
            }
            catch (Exception ex)
            {
                Console.WriteLine("DBTransactions/getBasicRate - " + ex.ToString());
                basicRate = 0;
                unit = 0;
            }
        }

        public void getBasicRateAndUnitAndRiders(Person insured, ref decimal basicRate, ref int unit, ref decimal service_fee, ref decimal accDeathPrem, ref decimal waiverPrem, ref decimal diRate, ref string planCode)
        {
            try
            {
                StringBuilder strQuery = new StringBuilder();
                strQuery.AppendFormat("Select pr.{0}, pr.{1}, pr.{2}, pr.{3}, pr.{4}, pr.{5}, pr.{6}, pr.{7} From {8} AS pc Inner Join {9} As pr ", PlanRateTable.Columns.BasicRate.Name, PlanRateTable.Columns.Unit.Name, PlanRateTable.Columns.MonthlyFactor.Name, PlanRateTable.Columns.AccDeathPrem.Name, PlanRateTable.Columns.WaiverPrem.Name, PlanRateTable.Columns.DIRate.Name, PlanRateTable.Columns.ServiceFee.Name, PlanRateTable.Columns.PlanCode.Name, PlanControlTable.TableName, PlanRateTable.TableName);
                strQuery.AppendFormat("On pr.{0} = pc.{1} Where Upper(pc.{2}) = Upper('{3}') And ", PlanRateTable.Columns.ControlCode.Name, PlanControlTable.Columns.ControlCode.Name, PlanControlTable.Columns.SmallDesc.Name, escapeSql(insured.PlanControlDescSelected.ToUpper()));
                strQuery.AppendFormat("Upper(pr.{0}) in ('A', '{1}') And Upper(pr.{2}) in ('A', '{3}') And ", PlanRateTable.Columns.Smoker.Name, escapeSql(insured.GetPlan.IsManco ? insured.CombineSmokerAbbr : insured.SmokerAbbr), PlanRateTable.Columns.Gender.Name, escapeSql(insured.GenderAbbr));
                strQuery.AppendFormat("pr.{0} in (999, (Case pc.AgeCalcMethod When '{1}' Then {2} ", PlanRateTable.Columns.Age.Name, "N", insured.AgeAtNearestBDay);
                strQuery.AppendFormat(" When '{0}' Then {1} ", "A", insured.Age);
                strQuery.AppendFormat(" When '{0}' Then {1} End)) ", "F", insured.CombinedAge);

                if (insured.PlanControlDescSelected.ToUpper().Equals("WHOLE LIFE") && insured.FaceValueSelected > 10000)
                {
                    strQuery.AppendFormat(" And pr.{0} = '{1}' ", PlanRateTable.Columns.ControlCode.Name, "01203");
                }

                Connections dbConnect = new Connections(LocalCommon.DB_PATH_AND_NAME);
                var ret = dbConnect.ExecReader(strQuery.ToString());

                while (ret.Read())
                {
                    decimal monthlyFactor = decimal.Parse(ret[PlanRateTable.Columns.MonthlyFactor.Name].ToString());
                    if (monthlyFactor == 1)
                    {
                        basicRate = decimal.Parse(ret[PlanRateTable.Columns.BasicRate.Name].ToString());
                        accDeathPrem = decimal.Parse(ret[PlanRateTable.Columns.AccDeathPrem.Name].ToString());
                        waiverPrem = decimal.Parse(ret[PlanRateTable.Columns.WaiverPrem.Name].ToString());
                        diRate = decimal.Parse(ret[PlanRateTable.Columns.DIRate.Name].ToString());
                    }
                    else
                    {
                        basicRate = Math.Round(decimal.Parse(ret[PlanRateTable.Columns.BasicRate.Name].ToString()) * monthlyFactor, 4);
                        accDeathPrem = Math.Round(decimal.Parse(ret[PlanRateTable.Columns.AccDeathPrem.Name].ToString()) * monthlyFactor, 4);
                        waiverPrem = Math.Round(decimal.Parse(ret[PlanRateTable.Columns.WaiverPrem.Name].ToString()) * monthlyFactor, 4);
                        diRate = Math.Round(decimal.Parse(ret[PlanRateTable.Columns.DIRate.Name].ToString()) * monthlyFactor, 4);
                    }

                    unit = int.Parse(ret[PlanRateTable.Columns.Unit.Name].ToString());
                    service_fee = decimal.Parse(ret[PlanRateTable.Columns.ServiceFee.Name].ToString());
                    planCode = ret[PlanRateTable.Columns.PlanCode.Name].ToString();
                    break;
                }

                dbConnect.CloseDB();
            }
            catch (Exception ex)
            {
                Console.WriteLine("DBTransactions/getBasicRate - " + ex.ToString());
                basicRate = 0;
                unit = 0;
            }
        }

        #region PlanRate
        /// <summary>
        /// Looks up rates directly by the plan's control code, without joining PlanControl. The age
        /// is resolved in C# from plan.AgeCalcMethod, with the plain age used for an unknown
        /// method.
        /// </summary>
        public void getRateInfo(Person insured, ref decimal basicRate, ref int unit, ref decimal service_fee)
        {
            try
            {
                StringBuilder strQuery = new StringBuilder();

                Plan plan = insured.GetPlan;

                strQuery.AppendFormat("Select pr.{0}, pr.{1}, pr.{2}, pr.{3} From {4} As pr ", 
                    PlanRateTable.Columns.BasicRate.Name, 
                    PlanRateTable.Columns.Unit.Name,
                    PlanRateTable.Columns.MonthlyFactor.Name,
                    PlanRateTable.Columns.ServiceFee.Name, 
                    PlanRateTable.TableName);
                strQuery.AppendFormat("Where Upper({0}) = '{1}' And Upper({2}) in ('A', '{3}') ", 
                    PlanRateTable.Columns.ControlCode.Name, 
                    escapeSql(plan.ControlCode.ToUpper()), 
                    PlanRateTable.Columns.Smoker.Name, 
                    escapeSql(insured.SmokerAbbr.ToUpper()));
                strQuery.AppendFormat(" And Upper(pr.{0}) in ('A', '{1}')",
                    PlanRateTable.Columns.Gender.Name,
                    escapeSql(insured.GenderAbbr));
                strQuery.AppendFormat(" And pr.{0} in (999, {1}) ",
                    PlanRateTable.Columns.Age.Name,
                    plan.AgeCalcMethod.Equals("A") ? insured.Age : (plan.AgeCalcMethod.Equals("N") ? insured.AgeAtNearestBDay : (plan.AgeCalcMethod.Equals("F") ? insured.CombinedAge : insured.Age)));

                // A whole life plan has two rate rows, split by face value: more than 10000
                // selects plan code 01203, and 10000 or less selects 01201, so only one of them
                // can match.
                if (insured.PlanControlDescSelected.ToUpper().Equals("WHOLE LIFE") && insured.FaceValueSelected > 10000)
                {
                    strQuery.AppendFormat(" And pr.{0} = '{1}' ", PlanRateTable.Columns.PlanCode.Name, "01203");
                }
                else if (insured.PlanControlDescSelected.ToUpper().Equals("WHOLE LIFE") && insured.FaceValueSelected <= 10000)
                {
                    strQuery.AppendFormat(" And pr.{0} = '{1}' ", PlanRateTable.Columns.PlanCode.Name, "01201");
                }

                Connections dbConnect = new Connections(LocalCommon.DB_PATH_AND_NAME);
                var ret = dbConnect.ExecReader(strQuery.ToString());

                while (ret.Read())
                {
                    decimal monthlyFactor = decimal.Parse(ret[PlanRateTable.Columns.MonthlyFactor.Name].ToString());
                    if (monthlyFactor == 1)
                    {
                        basicRate = decimal.Parse(ret[PlanRateTable.Columns.BasicRate.Name].ToString());
                    }
                    else
                    {
                        basicRate = Math.Round(decimal.Parse(ret[PlanRateTable.Columns.BasicRate.Name].ToString()) * monthlyFactor, 4);
                    }
                    unit = int.Parse(ret[PlanRateTable.Columns.Unit.Name].ToString());
                    service_fee = decimal.Parse(ret[PlanRateTable.Columns.ServiceFee.Name].ToString());

                    break;
                }
                dbConnect.CloseDB();
            }
            catch (Exception ex)
            {
                Console.WriteLine("DBTransactions/getBasicRate - " + ex.ToString());
                basicRate = 0;
                unit = 0;
            }
        }

        /// <summary>
        /// Like the overload above, but the unit is read as a decimal that may carry a decimal
        /// point, and the plan code is returned as well.
        /// </summary>
        public void getRateInfo(Person insured, ref decimal basicRate, ref decimal unit, ref decimal service_fee, ref string planCode)
        {
            try
            {
                StringBuilder strQuery = new StringBuilder();

                Plan plan = insured.GetPlan;

                strQuery.AppendFormat("Select pr.{0}, pr.{1}, pr.{2}, pr.{3}, pr.{4} From {5} As pr ",
                    PlanRateTable.Columns.BasicRate.Name,
                    PlanRateTable.Columns.Unit.Name,
                    PlanRateTable.Columns.MonthlyFactor.Name,
                    PlanRateTable.Columns.ServiceFee.Name,
                    PlanRateTable.Columns.PlanCode.Name,
                    PlanRateTable.TableName);
                strQuery.AppendFormat("Where Upper({0}) = '{1}' And Upper({2}) in ('A', '{3}') ",
                    PlanRateTable.Columns.ControlCode.Name,
                    escapeSql(plan.ControlCode.ToUpper()),
                    PlanRateTable.Columns.Smoker.Name,
                    escapeSql(insured.SmokerAbbr.ToUpper()));
                strQuery.AppendFormat(" And Upper(pr.{0}) in ('A', '{1}')",
                    PlanRateTable.Columns.Gender.Name,
                    escapeSql(insured.GenderAbbr));
                strQuery.AppendFormat(" And pr.{0} in (999, {1}) ",
                    PlanRateTable.Columns.Age.Name,
                    plan.AgeCalcMethod.Equals("A") ? insured.Age : (plan.AgeCalcMethod.Equals("N") ? insured.AgeAtNearestBDay : (plan.AgeCalcMethod.Equals("F") ? insured.CombinedAge : insured.Age)));

                // Face value 11000 or more takes plan code 01203 and anything below takes 01201;
                // for whole numbers of thousands this matches the "> 10000" split used in the
                // other overload.
                if (insured.PlanControlDescSelected.ToUpper().Equals("WHOLE LIFE") && insured.FaceValueSelected >= 11000)
                {
                    strQuery.AppendFormat(" And pr.{0} = '{1}' ", PlanRateTable.Columns.PlanCode.Name, "01203");
                }
                else if (insured.PlanControlDescSelected.ToUpper().Equals("WHOLE LIFE") && insured.FaceValueSelected < 11000)
                {
                    strQuery.AppendFormat(" And pr.{0} = '{1}' ", PlanRateTable.Columns.PlanCode.Name, "01201");
                }

                Connections dbConnect = new Connections(LocalCommon.DB_PATH_AND_NAME);
                var resultTable = dbConnect.ExecDataTable(strQuery.ToString());
                var ret = dbConnect.ExecReader(strQuery.ToString());

                while (ret.Read())
                {
                    decimal monthlyFactor = decimal.Parse(ret[PlanRateTable.Columns.MonthlyFactor.Name].ToString());
                    if (monthlyFactor == 1)
                    {
                        basicRate = decimal.Parse(ret[PlanRateTable.Columns.BasicRate.Name].ToString());
                    }
                    else
                    {
                        basicRate = Math.Round(decimal.Parse(ret[PlanRateTable.Columns.BasicRate.Name].ToString()) * monthlyFactor, 4);
                    }
                    // AllowDecimalPoint accepts values like "0.5" but rejects a sign or thousands
                    // separators.
                    unit = decimal.Parse(ret[PlanRateTable.Columns.Unit.Name].ToString(), System.Globalization.NumberStyles.AllowDecimalPoint);
                    service_fee = decimal.Parse(ret[PlanRateTable.Columns.ServiceFee.Name].ToString());
                    planCode = ret[PlanRateTable.Columns.PlanCode.Name].ToString();

                    break;
                }

                dbConnect.CloseDB();
            }
            catch (Exception ex)
            {
                Console.WriteLine("DBTransactions/getBasicRate - " + ex.ToString());
                basicRate = 0;
                unit = 0;
            }
        }
        #endregion

        #region PlanControl
        /// <summary>
        /// Returns the first plan-control row for the selected menu and product that passes the
        /// applicant's rules, or null when none does or the query fails.
        /// </summary>
        public static Plan getPlanInfo(Person insured)
        {
            Plan plan = null;
            try
            {
                Connections dbConnect = new Connections(LocalCommon.DB_PATH_AND_NAME);
                StringBuilder strQuery = new StringBuilder();
                // IsManco is cast to text so that bool.Parse can read it as "True" or "False", the
                // same text the rule filter compares against.
                strQuery.AppendFormat("Select Cast(IsManco as nvarchar(10)) As IsMancoText, pc.* From {0} AS p Inner Join {1} AS pc ", ProductsTable.TableName, PlanControlTable.TableName);
                strQuery.AppendFormat("On pc.{0} = p.{1} ", PlanControlTable.Columns.ProdId.Name, ProductsTable.Columns.ProdId.Name);
                strQuery.AppendFormat("Where p.{0} = {1} And Upper(p.[{2}]) = '{3}' And ", ProductsTable.Columns.MenuId.Name, insured.MenuIdSelected, ProductsTable.Columns.Desc.Name, escapeSql(insured.ProductDescSelected.ToUpper()));
                // Menus 2, 4 and 7 also narrow the result by the selected plan-control
                // description, so the row picked is the one the user chose and not just the first
                // eligible one.
                if (insured.MenuIdSelected == 2 || insured.MenuIdSelected == 4 || insured.MenuIdSelected == 7)
                {
                    strQuery.AppendFormat("Upper(pc.{0}) = '{1}' And", PlanControlTable.Columns.SmallDesc.Name, escapeSql(insured.PlanControlDescSelected.ToUpper()));
                }
                applyRules(ref strQuery, insured);

                var ret = dbConnect.ExecReader(strQuery.ToString());
                while (ret.Read())
                {
                    plan = new Plan();
                    plan.AgeCalcMethod = ret["AgeCalcMethod"].ToString();
                    plan.ControlCode = ret["ControlCode"].ToString();
                    plan.Description = ret["Desc"].ToString();
                    // A non-numeric age or face value here throws, and getPlanInfo then returns
                    // null.
                    plan.FromAge = int.Parse(ret["FromAge"].ToString());
                    plan.ToAge = int.Parse(ret["ToAge"].ToString());
                    plan.Gender = ret["Gender"].ToString();
                    plan.IsManco = bool.Parse(ret["IsMancoText"].ToString());
                    plan.MaxFaceValue = decimal.Parse(ret["MaxFaceValue"].ToString());
                    plan.MinFaceValue = decimal.Parse(ret["MinFaceValue"].ToString());
                    plan.ProdId = int.Parse(ret["ProdId"].ToString());
                    plan.SmallDescription = ret["SmallDesc"].ToString();
                    plan.Smoker = ret["Smoker"].ToString();
                    plan.TerminationDate = ret["TerminationDate"].ToString();

                    break;
                }

                dbConnect.CloseDB();
                dbConnect = null;

                return plan;
            }
            catch (Exception ex)
            {
                Console.WriteLine("DBTransactions/getPlanInfo - " + ex.ToString());
                return plan;
            }
        }
        #endregion

        #region CashValue
        /// <summary>
        /// Returns the duration and cash value rows for a plan code and issue age, ordered by
        /// duration. On failure the result is an empty table, and the connection is closed in every
        /// case.
        /// </summary>
        public DataTable getCashValuesData(string PlanCode, int IssueDate)
        {
            Connections dbConnect = new Connections(LocalCommon.DB_PATH_AND_NAME);
            DataTable cashValuesTable = new DataTable();
            try
            {
                string strQuery = string.Format("Select {0}, {1} From {2} Where {3} = '{4}' And {5} = {6} Order By {0}", CashValuesTable.Columns.Duration.Name, CashValuesTable.Columns.CashValue.Name, CashValuesTable.TableName, CashValuesTable.Columns.PlanCode, escapeSql(PlanCode), CashValuesTable.Columns.IssueAge, IssueDate);
                cashValuesTable = dbConnect.ExecDataTable(strQuery.ToString());

            }
            catch (Exception ex)
            {
                Console.WriteLine("DBTransactions/getCashValuesData - " + ex.ToString());
            }
            finally
            {
                dbConnect.CloseDB();
            }

            return cashValuesTable;
        }
        #endregion
    }
}
