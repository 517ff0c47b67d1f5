using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Net;

namespace IxbeRo.Domain {
    public class PolicyEPayment {
        string webAddress = "https://payments.example/ePayment?data=";
        public List<EPaymentData> PaymentData { get; set; }
        /// <summary>
        /// A new guid is added on every read, so two reads never return the same link.
        /// </summary>
        public string QRCodeData {
            get {
                return string.Format("{0}{1}&guid={2}", webAddress, WebUtility.UrlEncode(GetQRData()), 
                    System.Net.WebUtility.UrlEncode(System.Guid.NewGuid().ToString())
                );
            }
        }

        public float TotalPayment {
            get {
                if(PaymentData != null) 
                    return PaymentData.Sum(pd => pd.Prem * (pd.Months == 12 ? 11.11F : pd.Months));

                return 0;
            }
        }

        private string GetQRData() {
            if (PaymentData != null) {
                return JsonConvert.SerializeObject(PaymentData);
            }
            // With no payment data the link carries an empty data parameter.
            return string.Empty;
        }

        public PolicyEPayment() {

        }

        public PolicyEPayment(string jsonOfPolicyPayments) {
            PaymentData = JsonConvert.DeserializeObject<List<EPaymentData>>(jsonOfPolicyPayments);
        }
    }

    public class EPaymentData {
        public string Policy { get; set; }
        public int Months { get; set; }
        public float Prem { get; set; }
        public float Amt { get; set; }
        public string CurrentMonth { get; set; }
        public string AgentNumber { get; set; }

        public EPaymentData(string policyNumber, string policyPlan, int months, float premium, string incomingCurrentMonth, string agent) {
            Policy = string.Format("{0};{1}", policyNumber, policyPlan);
            Months = months;
            Prem = premium;
            // Twelve months are priced at 11.11 premiums, the rule used by TotalPayment.
            this.Amt = premium * (Months == 12 ? 11.11F : Months); 
            CurrentMonth = incomingCurrentMonth;
            AgentNumber = agent;
        }
    }
}
