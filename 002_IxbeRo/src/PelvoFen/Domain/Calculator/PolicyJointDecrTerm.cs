using System;
using System.Collections.Generic;
using PelvoFen.Domain.Calculator;
using System.Json;

namespace PelvoFen.Domain.Calculator
{
    /// <summary>
    /// Joint decreasing term plan. Eligibility and rider availability come from the couple's
    /// combined age and term, and the premium includes the service fee and any chosen riders.
    /// </summary>
    public class PolicyJointDecrTerm : QuickQuotePolicy, IDecreasingTermPolicy
    {
        decimal _minFace;
        decimal _maxFace;
        int _minAge;
        int _maxAge;
        decimal service_fee;
        string plan_code;
        int term;
        decimal basicRate;
        decimal waiverRate;
        decimal accDeathRate;
        decimal basicPremium;
        decimal waiverPremium;
        decimal accDeathPremium;
        decimal disabilityIncomePremium;
        decimal round1Premium;
        decimal round1Face;
        decimal round5Premium;
        decimal round5Face;
        bool accDeathRider;
        bool waiverRider;
        bool diRider;
        int unit = 1000;

        public PolicyJointDecrTerm(Client MyClient, Person myPerson, int term, decimal MinFace, decimal MaxFace, int MinAge, int MaxAge)
            : base(MyClient)
        {
            Term = term;
            _minFace = MinFace;
            _maxFace = MaxFace;
            _minAge = MinAge;
            _maxAge = MaxAge;
            // The person is set before the rates are read, because GetRates looks up by MyPerson.
            // The minimum face is set last, after the rate is known.
            MyPerson = myPerson;
            GetRates();
            this.FaceValue = _minFace;
        }

        public override string GetFormNumber()
        {
            return EApplicationForm.JointDecrTerm.Number;
        }

        public override EApplicationForm GetBaseForm()
        {
            return EApplicationForm.JointDecrTerm;
        }

        public override string PlanName { get { return "Joint Decreasing Term"; } }

        public override List<ApplicableForm> ApplicableForms
        {
            get
            {
                List<ApplicableForm> myForms = base.ApplicableForms;

                // A joint policy also needs the habits of the family form, added to the base
                // plan's forms.
                myForms.Add(ApplicableForm.GetRequiredForm(EApplicationForm.HabitsOfTheFamily));
                return myForms;
            }
        }

        public override bool SecondaryInsuredRequired { get { return true; } }

        public override Person MyPerson
        {
            get
            {
                if(person == null)
                {
                    return client.Primary;
                }
                return person;
            }
            set
            {
                person = value;
            }
        }

        internal override int GetRates()
        {
            decimal x;
            DBTransactions dbTrans = new DBTransactions();
            x = default(decimal);
            dbTrans.getBasicRateAndUnitAndRiders(this.MyPerson,
                                            ref this.basicRate,
                                            ref this.unit,
                                            ref this.service_fee,
                                            ref this.accDeathRate,
                                            ref this.waiverRate,
                                            ref x,
                                            ref this.plan_code);
            // Rates are rounded to cents after the lookup, so every premium shown is worked out
            // from two-decimal rates. The third returned rate is read and rounded here but not
            // stored.
            this.basicRate = Math.Round(this.basicRate, 2);
            this.accDeathRate = Math.Round(this.accDeathRate, 2);
            this.waiverRate = Math.Round(this.waiverRate, 2);
            x = Math.Round(x, 2);
            return base.GetRates();
        }

        public override string PlanCode
        {
            get
            {
                try
                {
                    return this.plan_code.Substring(this.plan_code.Length - 3);
                }
                catch
                {
                    return base.PlanCode;
                }
            }
        }

        public override int MaximumAge
        {
            get
            {
                return _maxAge;
            }
        }

        public override int MinimumAge
        {
            get
            {
                return _minAge;
            }
        }

        public override Client MyClient
        {
            get
            {
                return base.MyClient;
            }
            set
            {
                base.MyClient = value;
            }
        }

        public override decimal MaxFace
        {
            get
            {
                return _maxFace;
            }
        }

        public override decimal MinFace
        {
            get
            {
                return _minFace;
            }
        }

        public int Term
        {
            get { return term; }
            set { term = value; }
        }
        public override decimal Rate { get { return basicRate; } }

        public override decimal CalcFace(decimal premium)
        {
            FaceValue = calcFace(premium);
            calcRounds(premium);
            // After the face is found from the premium, the base premium and rider premiums are
            // worked out again for that face, so Details and rider info show the new figures.
            basicPremium = adjustFaceValue(this.Rate);
            adjustRiders(basicPremium);
            return FaceValue;
        }
        public decimal calcFace(decimal premium)
        {
            // The face for a premium is found by searching between MinFace and MaxFace with
            // calcRateDelegate. The premium here includes the service fee and the AD, WP and DI
            // riders.
            return deepCalcFace(MinFace, MaxFace, premium, this.calcRateDelegate);
        }

        private decimal calcRateDelegate(decimal face)
        {
            decimal rate;

            // Example: 50,000 face at a rate of 3.10 is 155.00, plus the service fee, plus the AD,
            // WP and DI rider costs when those riders are selected.
            rate = ((decimal)face / 1000) * Rate;
            rate = rate + this.ServiceFee;
            if (AccDeathRider)
            {
                rate = rate + accDeathCalc(face, accDeathRate);
            }
            if (WaiverPremium)
            {
                rate = rate + waiverPremiumCalc(face, waiverRate);
            }
            if (DisabilityIncome)
            {
                rate = rate + disabilityIncomeCalc(face);
            }
            return rate;
        }

        public override decimal MinPremium
        {
            get
            {
                return calcRateDelegate((decimal)MinFace);
            }
        }

        public override decimal MaxPremium
        {
            get
            {
                return calcRateDelegate((decimal)MaxFace);
            }
        }

        public override bool ValidAge
        {
            get
            {
                int myCombined = 0, index;

                if (Term == 0)
                {
                    throw new ArgumentException("Term has not been set.");
                } // if
                if (this.MyPerson == null)
                {
                    throw new ArgumentException("Client has not been set.");
                } // if
                myCombined = this.calcCombined();
                index = findTableEntry(this.MyClient, Term);
                if (index < 0)
                {
                    return false;
                }
                // Both combined age bounds are inclusive.
                if (myCombined > MaximumAge || myCombined < MinimumAge)
                {
                    return false;
                }
                return true;
            }
        }

        public override bool HasWaiverPremium
        {
            get
            {
                if (Term == 0)
                {
                    throw new ArgumentException("Term has not been set.");
                } // if
                if (this.MyClient == null)
                {
                    throw new ArgumentException("Client has not been set.");
                } // if
                int index = findTableEntry(this.MyClient, Term);
                int myCombined = this.calcCombined();
                // findTableEntry can return -1 when no row matches the couple's smoker status and
                // term. In that case the rider is reported as unavailable, just as ValidAge
                // returns false.
                if (index < 0)
                {
                    return false;
                }
                if (myCombined < lookupTable[index].minDPAge)
                {
                    return false;
                }
                if (myCombined > lookupTable[index].maxDPAge)
                {
                    return false;
                }
                return true;
            }
        }

        public override bool HasAccDeath
        {
            get
            {
                if (Term == 0)
                {
                    throw new ArgumentException("Term has not been set.");
                } // if
                if (this.MyClient == null)
                {
                    throw new ArgumentException("Client has not been set.");
                } // if
                int index = findTableEntry(this.MyClient, Term);
                int myCombined = this.calcCombined();
                if (myCombined < lookupTable[index].minADBAge)
                {
                    return false;
                }
                if (myCombined > lookupTable[index].maxADBAge)
                {
                    return false;
                }
                return true;
            }
        }

        public override bool HasDisabilityIncome
        {
            get
            {
                if (Term == 0)
                {
                    throw new ArgumentException("Term has not been set.");
                } // if
                if (this.MyPerson == null)
                {
                    throw new ArgumentException("Client has not been set.");
                } // if
                // Unlike the other riders, disability income is checked against this person's own
                // age, not the combined age. It is also refused for a female on DI plan 3.
                int index = findTableEntry(this.MyPerson, Term);
                if (this.MyPerson.Age < lookupTable[index].minDIAge)
                {
                    return false;
                }
                if (this.MyPerson.Age > lookupTable[index].maxDIAge)
                {
                    return false;
                }
                if (this.MyPerson.Gender == Person.Genders.Female && DisabilityIncomePlan == 3)
                {
                    return false;
                }
                return true;
            }
        }

        public override bool AccDeathRider
        {
            get
            {
                return accDeathRider;
            }
            set
            {
                accDeathRider = value;
            }
        }

        public override bool WaiverPremium
        {
            get
            {
                return waiverRider;
            }
            set
            {
                waiverRider = value;
            }
        }

        public override bool DisabilityIncome
        {
            get
            {
                return diRider;
            }
            set
            {
                diRider = value;
            }
        }

        public override int PolicyAge(Person p)
        {
            return p.AgeAtNearestBDay;
        }

        public override decimal Round1Face
        {
            get
            {
                return round1Face;
            }
        }

        public override decimal Round1Premium
        {
            get
            {
                return round1Premium;
            }
        }

        public override decimal Round5Face
        {
            get
            {
                return round5Face;
            }
        }

        public override decimal Round5Premium
        {
            get
            {
                return round5Premium;
            }
        }

        public override JsonArray GetRiderInfo()
        {
            JsonArray coverages = new JsonArray();
            coverages.Add(new JsonArray("Combined Age", calcCombined().ToString("###")));
            coverages.Add(new JsonArray("Face Amount", this.faceValue.ToString("c2")));
            coverages.Add(new JsonArray("Rate", this.Rate.ToString("c2")));
            coverages.Add(new JsonArray(" ", basicPremium.ToString("c2")));
            coverages.Add(new JsonArray("Term", this.Term.ToString()));
            if (this.AccDeathRider)
            {
                string face = "";
                string premiumStr;
                premiumStr = accDeathPremium.ToString("c2");
                face = "AD (" + accDeathFace.ToString("###,##0") + ")";
                coverages.Add(new JsonArray(face, premiumStr));
            }
            if (this.WaiverPremium)
            {
                string wFace = "";
                string premiumStr;
                premiumStr = waiverPremium.ToString("c2");
                wFace = "WP (" + waiverPremiumFace.ToString("###,##0") + ")";
                coverages.Add(new JsonArray(wFace, premiumStr));
            }
            if (this.DisabilityIncome)
            {
                string diFace = "";
                string premiumStr;
                premiumStr = disabilityIncomePremium.ToString("c2");
                diFace = "DI (" + disabilityIncomeFace.ToString("###,##0") + ", " + DisabilityIncomePlan.ToString() + ")";
                coverages.Add(new JsonArray(diFace, premiumStr));
            }
            coverages.Add(new JsonArray("PF", ServiceFee.ToString("c2")));
            coverages.Add(new JsonArray("Total/Premium", calcRate().ToString("c2")));
            coverages.Add(new JsonArray("Medicals", Medicals(MyClient.Primary)));

            return coverages;
        }

        public override IEnumerable<JsonArray> PolicySpecificRiders()
        {
            List<JsonArray> coverages = new List<JsonArray>();

            coverages.Add(new JsonArray("Term", this.Term.ToString()));
            if (this.AccDeathRider)
            {
                string face = "";
                string premiumStr;
                premiumStr = accDeathPremium.ToString("c2");
                face = "AD (" + accDeathFace.ToString("###,##0") + ")";
                coverages.Add(new JsonArray(face, premiumStr));
            }
            if (this.WaiverPremium)
            {
                string wFace = "";
                string premiumStr;
                premiumStr = waiverPremium.ToString("c2");
                wFace = "WP (" + waiverPremiumFace.ToString("###,##0") + ")";
                coverages.Add(new JsonArray(wFace, premiumStr));
            }
            if (this.DisabilityIncome)
            {
                string diFace = "";
                string premiumStr;
                premiumStr = disabilityIncomePremium.ToString("c2");
                diFace = "DI (" + disabilityIncomeFace.ToString("###,##0") + ", " + DisabilityIncomePlan.ToString() + ")";
                coverages.Add(new JsonArray(diFace, premiumStr));
            }
            coverages.Add(new JsonArray("PF", ServiceFee.ToString("c2")));

            return coverages;
        }

        public override JsonObject GetFormInputData()
        {
            JsonObject co = base.GetFormInputData();
            if (co != null)
            {
                JsonObject o = (JsonObject)co["data"];
                if (o != null)
                {
                    o.Add("decreasing_term", Term.ToString());
                    o.Add("combined_age", MyClient.CombinedAge.ToString());
                }
            }
            // The term and combined age are added only when the base form data has a data object.
            return co;  // If there is an error both of these are null, so return co (context object) which will be null
        }

        protected override decimal BasicPremium()
        {
            // The base premium for this plan includes the service fee. Rider premiums are reported
            // separately.
            return this.basicPremium + ServiceFee;
        }

        protected override decimal WPPremium()
        {
            return this.waiverPremium;
        }

        protected override decimal AccidentalDeathPremium()
        {
            return this.accDeathPremium;
        }

        protected override decimal DisabilityIncomePremium()
        {
            return disabilityIncomePremium;
        }

        public override decimal ServiceFee
        {
            get
            {
                return service_fee;
            }
        }

        public override string Details()
        {
            string rs;
            decimal tot;
            tot = default(decimal);
            int FdLen;
            int FnLen;
            FdLen = 14;
            FnLen = 10;
            rs = "";

            string frate;
            frate = this.Rate.ToString("###,##0.00");
            frate = frate.PadLeft(FnLen, ' ');

            string fface;
            fface = this.FaceValue.ToString("###,##0.00");
            fface = fface.PadLeft(FnLen, ' ');

            string fextra;
            fextra = this.basicPremium.ToString("###,##0.00");
            fextra = fextra.PadLeft(FnLen, ' ');

            rs = rs + "Combined Age: ".PadRight(FdLen, ' ') + this.calcCombined().ToString("###").PadLeft(FnLen, ' ') + "\r\n\r\n";
            rs = rs + "Face:".PadRight(FdLen, ' ') + fface + "\r\n";
            rs = rs + "Rate:".PadRight(FdLen, ' ') + frate + "\r\n";
            rs = rs + "     ".PadRight(FdLen, ' ') + fextra + "\r\n\r\n";
            // The total line adds up the base premium, the chosen riders and the service fee, the
            // same parts calcRate adds.
            tot = tot + basicPremium;
            if (this.AccDeathRider == true)
            {
                string fridercost;
                fridercost = accDeathPremium.ToString("#####0.00");
                fridercost = fridercost.PadLeft(FnLen, ' ');

                string ftype;
                ftype = "AD (" + accDeathFace.ToString("###,###") + ")";
                ftype = ftype.PadRight(FdLen, ' ');
                rs += ftype + fridercost + "\r\n";
                tot += accDeathPremium;
            }
            if (this.WaiverPremium == true)
            {
                string fridercost;
                fridercost = waiverPremium.ToString("#####0.00");
                fridercost = fridercost.PadLeft(FnLen, ' ');

                string ftype;
                ftype = "WP (" + waiverPremiumFace.ToString("###,##0") + ")";
                ftype = ftype.PadRight(FdLen, ' ');
                rs += ftype + fridercost + "\r\n";
                tot += waiverPremium;
            }
            if (DisabilityIncome)
            {
                string fridercost;
                fridercost = disabilityIncomePremium.ToString("###,##0.00");
                fridercost = fridercost.PadLeft(FnLen, ' ');

                string ftype;
                ftype = "DI (" + disabilityIncomeFace.ToString("###,##0") + ", " + DisabilityIncomePlan.ToString() + ")";
                ftype = ftype.PadRight(FdLen, ' ');
                rs += ftype + fridercost + "\r\n";
                tot += disabilityIncomePremium;
            }

            string fpolFee;
            fpolFee = this.ServiceFee.ToString("#####0.00");
            fpolFee = fpolFee.PadLeft(FnLen, ' ');

            rs = rs + "PF  :".PadRight(FdLen, ' ') + fpolFee + "\r\n";

            rs = rs + "\r\n";
            tot += this.ServiceFee;

            string ftot;
            ftot = tot.ToString("#####0.00");
            ftot = ftot.PadLeft(FnLen, ' ');

            rs = rs + "TOTAL".PadRight(FdLen, ' ') + ftot;
            rs = rs + "\r\n\r\nPlan Code: " + this.PlanCode;
            rs = rs + "\r\nMedical: " + Medicals(MyClient.Primary);
            return rs;
        }

        protected override decimal calcRate()
        {
            decimal retval;
            // A zero rate gives a zero premium and clears the round options without going through
            // the face search.
            if (Rate == 0)
            {
                this.calcRounds(this.Rate);
                return 0;
            }
            basicPremium = adjustFaceValue(this.Rate);
            retval = adjustRiders(basicPremium);

            // The service fee is added after the riders, so the rounded options are based on the
            // full premium including the fee.
            retval += ServiceFee;
            calcRounds(retval);

            return retval;
        }

        protected override decimal adjustRiders(decimal baseRate)
        {
            if (this.AccDeathRider)
            {
                // Rider premiums are based on the current FaceValue, not on baseRate. Riders that
                // are turned off are set to 0 so that old amounts do not stay in the totals.
                accDeathPremium = accDeathCalc(FaceValue, accDeathRate, true);
            }
            else
            {
                accDeathPremium = 0;
            }

            if (this.WaiverPremium)
            {
                waiverPremium = waiverPremiumCalc(FaceValue, waiverRate, true);
            }
            else
            {
                waiverPremium = 0;
            }

            if (this.DisabilityIncome)
            {
                disabilityIncomePremium = disabilityIncomeCalc(FaceValue, true);
            }
            else
            {
                disabilityIncomePremium = 0;
            }

            return baseRate + accDeathPremium + waiverPremium + disabilityIncomePremium;
        }

        private void calcRounds(decimal premium)
        {
            if (premium == 0)
            {
                this.round1Premium = 0m;
                this.round1Face = 0m;
                this.round5Premium = 0m;
                this.round5Face = 0m;

                return;
            }

            // Next whole dollar, moved up once more if it is within a cent of the premium: 12.995
            // becomes 14, not 13.
            this.round1Premium = Math.Floor(premium) + 1m;
            if (this.round1Premium <= premium + .01m)
            {
                this.round1Premium += 1m;
            }

            this.round1Face = calcFace(round1Premium);

            if (this.round1Face > this.MaxFace || this.round1Face <= .0m)
            {
                this.round1Premium = 0M;
                this.round1Face = 0M;
                this.round5Premium = 0M;
                this.round5Face = 0M; //NA
                return;
            }

            // Five-dollar steps up until strictly above the one-dollar option: a premium of 14.20
            // gives a one-dollar option of 15 and a five-dollar option of 20.
            this.round5Premium = Math.Floor(premium / 5.0M) * 5.0M + 5m;
            while (this.round5Premium <= this.round1Premium)
            {
                this.round5Premium += 5m;
            }

            this.round5Face = calcFace(round5Premium);

            // Unlike the guaranteed issue plan, an out-of-range five-dollar option is zeroed here,
            // not capped at the maximum face.
            if (this.round5Face > this.MaxFace || this.round5Face <= .0m)
            {
                this.round5Face = .0m;
                this.round5Premium = .0m;
                return;
            }
        }

        private int calcCombined()
        {
            return this.MyClient.CombinedAge;
        }

        // Find the entry in the look up table
        private int findTableEntry(Client c, int term)
        {
            // The couple is rated as a smoker if either partner is a smoker, and Spouse must be
            // set here. The first table row matching the risk and term is used.
            string risk = "N";
            if (c.Primary.SmokerAbbr == "S" ||
                   c.Spouse.SmokerAbbr == "S")
            {
                risk = "S";
            }
            for (int i = 0; i < lookupTable.Length; i++)
            {
                if (lookupTable[i].risk == risk &&
                    lookupTable[i].term == term)
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
