/*
 * Holds one economic environment: a country, a date packed as a single integer, and three keyed
 * tables of yield curves by grade, equity return splits by class and named miscellaneous rates.
 * Initialize must run first, because it creates the tables. Lookups for unknown keys return 0.0,
 * or null for GetCurve, and do not throw. Adding a key that already exists throws, because
 * ListDictionary.Add rejects duplicates.
 */
using System;
using System.Collections.Specialized;
using System.Runtime.InteropServices;

namespace DradeTec
{
	[ClassInterface(ClassInterfaceType.None)]
	public class EconEnvironment : IEconEnvironment
	{
		protected string country;
		protected int date;
        protected ListDictionary yieldCurves;
        protected ListDictionary equityReturns;
        protected ListDictionary miscRates;

        //Methods
        public void Initialize(int aMonth, int aYear, string aCountry)
        {
            // Without a day, the first of the month is used.
            Initialize(1, aMonth, aYear, aCountry);
        }

        public void Initialize(int aDay, int aMonth, int aYear, string aCountry)
        {
			// Packs the date as year*10000 + month*100 + day, e.g. day 5, month 7, year 12 gives
			// 120705.
			Date = aDay + 100 * aMonth + 10000 * aYear;
			Initialize(Date, aCountry);
            
        }

        public void Initialize(int aDate, string aCountry)
        {
            Country = aCountry;
			Date = aDate;
			// Calling Initialize again discards every curve, return and rate added before.
			yieldCurves = new ListDictionary();
			equityReturns = new ListDictionary();
			miscRates = new ListDictionary();
        }

        //Properties
        public string Country
        {
            get {return country;}
            set {country = value;}
        }
		public int Date
		{
			get {return date;}
			set {date = value;}
		}

        public System.Collections.IDictionary YieldCurves
        {
            get {return yieldCurves;}
        }

		public System.Collections.IDictionary EquityReturns
		{
			get {return equityReturns;}
		}

		public System.Collections.IDictionary MiscRates
		{
			get {return miscRates;}
		}

        //Methods
        public void AddCurve(string aGrade, IYieldCurve y)
		{
            yieldCurves.Add(aGrade, y);          
		}

        public IYieldCurve GetCurve(string aGrade)
        {
            if ( yieldCurves.Contains(aGrade) ) {
                return (IYieldCurve) yieldCurves[aGrade];
            }
            else {
                return null;
            }
        }

        public double GetIntRate(string aGrade, YieldCurveType ycType, int months, int compounding)
        {
            if ( yieldCurves.Contains(aGrade) ) {
                // GetRate clamps months to 0 through 360 and computes the curve lazily.
                return ((IYieldCurve) yieldCurves[aGrade]).GetRate(ycType, months, compounding);
            }
            else {
                return 0.0;//if the curve does not exist, we assume that the rate is zero
            }
        }

        public void ReleaseCurveMemory()
        {
            // Only the computed arrays are freed, and the stored inputs are kept, so the next
            // GetRate rebuilds the curve.
            foreach ( IYieldCurve y in yieldCurves.Values ) {
                y.ReleaseMemory();
            }
        }

		public void AddEquityReturns(string aClass, double income, double growth )
		{
			EquityReturnSplit temp = new EquityReturnSplit();
			temp.income = income;
			temp.growth = growth;
			equityReturns.Add(aClass, temp);
		}

        public double GetEquityIncomeReturn(string aClass)
        {
			if ( equityReturns.Contains(aClass) ) {
				return ((EquityReturnSplit) equityReturns[aClass]).income;
			}
			else {
				return 0.0; //if the class is not listed, its assumed return is zero
			}
        }

        public double GetEquityGrowthReturn(string aClass)
        {
            if ( equityReturns.Contains(aClass) ) {
				return ((EquityReturnSplit) equityReturns[aClass]).growth;
			}
			else {
				return 0.0; //if the class is not listed, its assumed return is zero
			}
        }

		public void AddMiscRate(string aName, double r)
		{
			miscRates.Add(aName, r);
		}

		public double GetMiscRate(string aName)
		{
			if ( miscRates.Contains(aName) ) {
				// Values are stored boxed, so they are unboxed back to double here.
				return (double) miscRates[aName];
			}
			else {
				return 0.0;
			}
		}
	}
}
