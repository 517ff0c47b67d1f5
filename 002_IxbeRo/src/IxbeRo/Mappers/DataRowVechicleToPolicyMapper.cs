using System.Data;
using IxbeRo.Database;
using IxbeRo.Domain;
using PelvoFen.Domain.TableStructures;
using PelvoFen.Extensions;
using System;

namespace IxbeRo.Mappers
{
    /// <summary>
    /// Maps a DataRow into a policy.
    /// </summary>
    public class DataRowVechicleToPolicyMapper : IMapper<DataRow, Policy>
    {
        private Connection _connection;

        public DataRowVechicleToPolicyMapper(Connection connection)
        {
            _connection = connection;
        }

        public override Connection Connection
        {
            get { return _connection; }
        }

        public override Policy MapFrom(DataRow item)
        {
            if (item == null) 
            {
                return null; 
            }
            object val = item["PolicyId"];
            int policyID = this.ValidateValueFromDbAndAssign<int>(val);

            val = item["PolicyNumber"];
            string policyNumber = this.ValidateValueFromDbAndAssign<string>(val);

            val = item["PageId"];
            int pageId = this.ValidateValueFromDbAndAssign<int>(val);

            val = item["PlanCode"];
            string policyPlan = this.ValidateValueFromDbAndAssign<string>(val.ToString());

            // Premium is the next instalment due, not the stored policy amount.
            Money premium = CalculatePremium(Convert.ToInt32(item["Installments"]), Convert.ToDouble(item["PolicyAmount"]),
                                             Convert.ToDouble(item["PaidAmount"]), Convert.ToDouble(item["PendingAmount"]));
            // Total collected counts pending payments as well as paid ones, e.g. 300 paid plus 100
            // pending gives 400.
            Money totalCollected = new Money(this.ValidateValueFromDbAndAssign<double>((Convert.ToDouble(item["PaidAmount"])+ Convert.ToDouble(item["PendingAmount"]))));
            
            val = item["FirstName"];
            string firstName = this.ValidateValueFromDbAndAssign<string>(val);
            val = item["Paternal"];
            string paternal = this.ValidateValueFromDbAndAssign<string>(val);
            val = item["Telephone1"];
            string phoneNumber = this.ValidateValueFromDbAndAssign<string>(val);
            InsuredDetails details = new InsuredDetails(firstName, paternal, phoneNumber);

            val = item["AgentNumber"];
            string agentNumber = this.ValidateValueFromDbAndAssign<string>(val);

            val = item[VehiclesTable.Columns.PolicyAmount.Name];
            Money payAmount =  new Money(this.ValidateValueFromDbAndAssign<double>(double.Parse(val.ToString())));

            // Parse the Date. Assume minumum date for empty DLPs.
            string DLPday = item["DLP"].ToString();
            // Whitespace-only DLP text is also treated as empty.
            DateTime DLP = string.IsNullOrWhiteSpace(DLPday) ? DateTime.MinValue : DateTime.Parse(DLPday);

            var policy = new Policy(policyID, pageId, policyNumber, policyPlan, premium, DLP, details, false, false, 0, 0, agentNumber, false, 0, false, payAmount, PolicyType.Vehicle);

            policy.TotalCollected = totalCollected;
            
            // Called after TotalCollected is set, since the minimum new DLP is derived on the
            // finished policy.
            policy.SetMinNewDLP();

            return policy;
        }

        /// <summary>
        /// Returns the smaller of the remaining balance and the rounded-up instalment. Example:
        /// policy 1000 over 3 instalments, 800 paid, none pending: quota 334, balance 200, so 200
        /// is due. Zero instalments makes the quota infinite, so the balance is returned.
        /// </summary>
        private Money CalculatePremium(int installments, double  policyAmount, double paidAmount, double pendingAmount)
        {
            var balance = policyAmount - (paidAmount + pendingAmount);

            // When fully paid, the default Money is returned as "nothing due".
            if ((paidAmount + pendingAmount) >= policyAmount)
            {
                return default(Money);
            }
            else
            {
                // Pay balance or amount divided in installments. Round up on amount divided by installments.

                var quotaAmount = (policyAmount / installments).Ceiling();

                if (balance < quotaAmount)
                {
                    return new Money(balance);
                }
                else
                {
                    return new Money(quotaAmount);
                }
            }
        }
    }
}
