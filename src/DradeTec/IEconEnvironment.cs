/*
 * Contract for an economic environment: a country and a date, with yield curves, equity return
 * splits and miscellaneous rates looked up by string key.
 */
using System.Collections;

namespace DradeTec
{
	public interface IEconEnvironment
	{
        //Methods
        void Initialize(int aMonth,int aYear, string aCountry);
        void Initialize(int aDay,int aMonth,int aYear, string aCountry);
        /// <summary>
        /// aDate is the packed year*10000 + month*100 + day value.
        /// </summary>
        void Initialize(int aDate, string aCountry);

        //Properties
        string Country { get; set; }
		int Date { get; set; }

        //Collections
        System.Collections.IDictionary YieldCurves { get; }
        System.Collections.IDictionary EquityReturns { get; }
        System.Collections.IDictionary MiscRates { get; }

        void AddCurve(string aGrade, IYieldCurve y);
        IYieldCurve GetCurve(string aGrade);
        void ReleaseCurveMemory();

        /// <summary>
        /// In the shown implementation, a compounding of 1 returns the annual effective rate. Any
        /// other value n returns ((1+r)^(1/n) - 1)*n, and an unknown grade gives 0.0.
        /// </summary>
        double GetIntRate(string aGrade, YieldCurveType ycType, int months, int compounding);

		void AddEquityReturns(string aClass, double income, double growth);
		double GetEquityIncomeReturn(string aClass);
		double GetEquityGrowthReturn(string aClass);

		void AddMiscRate(string aID,double r);
        double GetMiscRate(string aID);
    }
}
