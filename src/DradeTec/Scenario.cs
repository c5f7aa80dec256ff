/*
 * Stores economic environments and exchange rates for one scenario in two sorted lists keyed by
 * DateCountry, so entries order by date number and then by country or currency name. Initialize
 * must run before any other call, because the constructor leaves both lists unset. Date numbers
 * are encoded as year*10000 + month*100 + day; lookups take the exact key when present, else the
 * latest earlier entry for the same country.
 */
using System;

namespace DradeTec
{
	/// <summary>
	/// A scenario holding dated economic environments and exchange rates.
	/// </summary>
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	public class Scenario : IScenario
	{
		protected string id;
		protected System.Collections.SortedList path;
		protected System.Collections.SortedList exchangeRates;

		/// <summary>
		/// Initialize a new instance Scenario class
		/// </summary>
		public Scenario()
		{
		}

		public void Initialize(string aID)
		{
			ID = aID;
			risk = "";
			weight = 0;
			pattern = "";
			level =0;

			// Creating fresh lists here discards anything added before a repeated Initialize.
			path = new System.Collections.SortedList();
			exchangeRates = new System.Collections.SortedList();
			
		}
		
		protected double weight;

		protected string risk;
		
		protected string pattern;

		protected double level;

		public System.Collections.IDictionary Path 
		{
			get
			{
				return path;
			}

		}

		public System.Collections.IDictionary ExchangeRates 
		{
			get
			{
				return exchangeRates;
			}

		}

		public string ID 
		{
			get
			{
				return id;
			}
			set
			{
				id = value;
			}

		}

		public string Risk 
		{
			get
			{
				return risk;
			}
			set
			{
				risk = value;
			}
		}

		public double Weight 
		{
			get
			{
				return weight;
			}
			set
			{
				weight = value;
			}
		}

		public string Pattern
		{
			get
			{
				return pattern;
			}
			set
			{
				pattern = value;
			}
		}

		public double Level
		{
			get
			{
				return level;
			}
			set
			{
				level = value;
			}
		}

		/// <summary>
		/// The month-and-year overload looks up day 1 of that month.
		/// </summary>
		public IEconEnvironment GetEnvironment(int aMonth, int aYear, string aCountry) 
		{
			return GetEnvironment(1, aMonth, aYear, aCountry);
		}

		public IEconEnvironment GetEnvironment(int aDay, int aMonth, int aYear, string aCountry) 
		{
			DateCountry aLookUp = new DateCountry();
			// For example, day 5, month 3, year 2 gives 5 + 300 + 20000 = 20305.
			aLookUp.DateNum = aDay + 100*aMonth + 10000 * aYear;
			aLookUp.Country = aCountry;

			if(Path.Contains(aLookUp)) 
				return (EconEnvironment)Path[aLookUp];
			else {
				System.Collections.IDictionaryEnumerator i;
				DateCountry currentKey, prevKey = null;
				bool prevNotNull = false;
				// The walk follows the sorted key order, so dates ascend and matching earlier
				// entries overwrite prevKey until the latest one remains.
				i = Path.GetEnumerator();
				i.MoveNext();
				prevKey = (DateCountry)i.Key;
				do {					
					currentKey = (DateCountry)i.Key;
					if(currentKey.Country==aLookUp.Country) {
						if(currentKey.DateNum < aLookUp.DateNum) {
							prevKey = currentKey;
							prevNotNull = true;
						}
					}
				} while(currentKey.DateNum <= aLookUp.DateNum && i.MoveNext());
				if(prevNotNull) {
					return (EconEnvironment)Path[prevKey];
				}
				else
					return null;
			}

		}


		public void AddEnvironment(IEconEnvironment e) 
		{
			DateCountry aKey = new DateCountry();
			aKey.Country = e.Country;
			// e.Date must use the same encoded form as the lookups, or GetEnvironment will not
			// find it.
			aKey.DateNum = e.Date;
			// Assigning through the indexer replaces an environment already stored under the same
			// date and country.
			Path[aKey] = e;
		}
		
		public void AddExchangeRate(int aMonth, int aYear, string aCurrency, double r) 
		{
			AddExchangeRate(1, aMonth, aYear, aCurrency, r);
		}


		public void AddExchangeRate(int aDay, int aMonth, int aYear, string aCurrency, double r) 
		{
			DateCountry aKey = new DateCountry();
			aKey.Country = aCurrency;
			aKey.DateNum = 10000*aYear + 100*aMonth + aDay;
			// SortedList.Add throws when the same date and currency are already present, unlike
			// AddEnvironment.
			ExchangeRates.Add(aKey, r);
		}

		/// <summary>
		/// aDate must already be in the encoded form.
		/// </summary>
		public void AddExchangeRate(int aDate, string aCurrency, double r) 
		{
			DateCountry aKey = new DateCountry();
			aKey.Country = aCurrency;
			aKey.DateNum = aDate;
			ExchangeRates.Add(aKey, r);
		}

		
		public double GetExchangeRate(int aMonth, int aYear, string aCurrency) 
		{
			return GetExchangeRate(1, aMonth, aYear, aCurrency);
		}

		public double GetExchangeRate(int aDay, int aMonth, int aYear, string aCurrency) 
		{
			DateCountry aLookUp = new DateCountry();
			aLookUp.DateNum = aDay + 100*aMonth + 10000 * aYear;
			aLookUp.Country = aCurrency;

			if(ExchangeRates.Contains(aLookUp)) 
				return (double)ExchangeRates[aLookUp];
			else {
				System.Collections.IDictionaryEnumerator i;
				DateCountry currentKey, prevKey = null;
				bool prevNotNull = false;
				i = ExchangeRates.GetEnumerator();
				i.MoveNext();
				prevKey = (DateCountry)i.Key;
				do {					
					currentKey = (DateCountry)i.Key;

					if(currentKey.Country==aLookUp.Country) {
						if(currentKey.DateNum < aLookUp.DateNum) {
							prevKey = currentKey;
							prevNotNull = true;
						}
					}
				} while(currentKey.DateNum <= aLookUp.DateNum && i.MoveNext());
				if(prevNotNull) {
					return (double)ExchangeRates[prevKey];
				}
				else
					return 0;
			}

		}

		/// <summary>
		/// Each stored value is cast to EconEnvironment, so every environment added must be of that
		/// type.
		/// </summary>
		public void ReleaseCurveMemory() 
		{
			// Releases the curve memory held by each environment.

			foreach (EconEnvironment ee in Path.Values)
				ee.ReleaseCurveMemory();
		}
	}
}
