using System.Collections;
using System;

namespace DradeTec
{
	/// <summary>
	/// A simple  data object that holds the curves, yield curves,
	/// exchange rates, misc rates and misc values that are needed at a 
	/// specific point in time, to a model like Bond.cs.
	/// </summary>
	public interface IScenario
	{
		//
		// Scenario Header info
		//
		void Initialize(string aID);
		string ID
		{
			get;
			set;
		}

		double Weight
		{
			get;
			set;
		}

		string Risk
		{
			get;
			set;
		}

		string Pattern
		{
			get;
			set;
		}

		double Level
		{
			get;
			set;
		}

		//
		// Information for a path
		//
		
		// An Environment is a blackboard of economic variables for a specific time
		// The user must be sure to ask for dates that are there!
		IEconEnvironment GetEnvironment( int aMonth, int aYear, string aCountry );
		/// <summary>
		/// Day-level overload of the month lookup above; the same rule holds, so ask only for dates
		/// that were added.
		/// </summary>
		IEconEnvironment GetEnvironment( int aDay, int aMonth, int aYear, string aCountry );

		// Use this to add newly generated Environments
		void AddEnvironment( IEconEnvironment e );

		// The Path must be sorted ascending by date
		IDictionary Path
		{
			get;
		}

		//
		// Map a date (daynumber, yearnumber) 
		// to the appropriate exchange rate
		// The user must be sure to ask for dates that are there!
		IDictionary ExchangeRates    
		{
			get;
		}

		// Compression functions to reduce memory use
		// unless you really have a lot of memory, make sure to implement this function
		void ReleaseCurveMemory();

		/// <summary>
		/// Rates are stored per date and currency, at month or day granularity.
		/// </summary>
		void AddExchangeRate(int aMonth, int aYear, string aCurrency, double r);
		void AddExchangeRate(int aDay, int aMonth, int aYear, string aCurrency, double r);
		/// <summary>
		/// As with ExchangeRates, ask only for dates and currencies that were added.
		/// </summary>
		double GetExchangeRate(int aMonth, int aYear, string aCurrency);
		double GetExchangeRate(int aDay, int aMonth, int aYear, string aCurrency);
	}
}
