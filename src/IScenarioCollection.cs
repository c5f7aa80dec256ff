using System.Collections;

namespace DradeTec
{
	/// <summary>
	/// Represents a number of scenarios that are used as the basis for a Monte Carlo simulation,
	/// and some global information about them: description of exchange rate quotation methods,  
	/// defaults for scenario information, etc.
	/// </summary>
	public interface IScenarioCollection
	{

		//
		// Collection info
		//
		string Generator
		{
			get;
			set;
		}

		string GeneratorSeed
		{
			get;
			set;
		}

		string CreatorName
		{
			get;
			set;
		}

		string CreationDate
		{
			get;
			set;
		}

		string Comments
		{
			get;
			set;
		}

		//
		// Scenario defaults/miscellaneous scenario information
		//
		int StartDay
		{
			get;
			set;
		}

		int StartMonth
		{
			get;
			set;
		}

		int StartYear
		{
			get;
			set;
		}

		/// <summary>
		/// Each of StartMonth, StartYear and StartDate has its own setter, so keep this value
		/// consistent with the other two when changing either.
		/// </summary>
		int StartDate		// integer value representing startMonth and startYear, for quick testing
		{
			get;
			set;
		}

		int MonthsPerPeriod
		{
			get;
			set;
		}

		/// <summary>
		/// There is no setter, so callers cannot set this count directly.
		/// </summary>
		int NumScenarios
		{
			get;
		}

		//
		// Currency info
		//
		string BaseCurrency
		{
			get;
			set;
		}

		/// <summary>
		/// This is the collection-wide method; AddCurrency also takes a method per currency, read
		/// back through GetCurrencyQuotation.
		/// </summary>
		ExchangeRateQuotationType ExhangeRateQuotationMethod
		{
			get;
			set;
		}

		// From ID to IYieldCurveDescriptor
		IDictionary Curves 
		{
			get;
		}
		
		// From ID to Name
		IDictionary Currencies 
		{
			get;
		}

		// From ID to Name
		IDictionary EquityTypes 
		{
			get;
		}

		// From ID to Name
		IDictionary Countries 
		{
			get;
		}

		// Additional stochastic rates in the scenario, not modeled by yield curves above
		IDictionary MiscRates 
		{
			get;
		}

		//
		// The scenarios
		//
		ICollection ScenarioIDs
		{
			get;
		}

		//
		// Access methods for all the information above
		//

		// Call this first to initialize datastructures and such
		void Initialize();

		// Add initial Conditions of Macro variables for t = 0
		void AddInitialConditions( IEconEnvironment e );

		//
		// Add Currencies to the collection
		//
		void AddCurrency(string aID, string aName, 
			ExchangeRateQuotationType aMethod);
		// Retrieve the currency's name
		string GetCurrencyName(string aID);
		// Retrieve the currency's quotation method
		ExchangeRateQuotationType GetCurrencyQuotation(string aID);

		//
		// Add scenarios to the collection
		//
		void AddScenario(IScenario s);
		IScenario GetScenario(string aID);

		//
		// Add yield curves to the collection
		//
		void AddYieldCurve(string aID, string aName, string aFactoryName,
			string aQualityScale, string aQualityLevel);
		/// <summary>
		/// A descriptor only holds parameters; an IYieldCurveFactory builds the runtime curve.
		/// </summary>
		IYieldCurveDescriptor GetYieldCurveDescriptor(string aID);

		//
		// Add yield curve factories (which can create specific
		// yield curves described by the above).
		//
		void AddYieldCurveFactory( string aID, IYieldCurveFactory y );

		//
		// Access to underlying data storage (XML)
		//

		// All the data
		bool ReadXml(string pathName);
		/// <summary>
		/// Both whole-file calls return a success flag that callers should check.
		/// </summary>
		bool WriteXml(string pathName);

		bool InMemory
		{
			get;
			set;
		}

		// To write or view one at a time
		bool OpenWriteXml(string pathName);
		/// <summary>
		/// Each Open call should be paired with its Close; these handle one scenario at a time
		/// instead of the whole set.
		/// </summary>
		void CloseWriteXml();

		bool OpenReadXml(string pathName);
		void CloseReadXml();
	}
}
