using System;

namespace DradeTec
{
	/// <summary>
	/// A date and country key that orders by date first, then by country.
	/// </summary>
	public class DateCountry : IComparable
	{
		/// <summary>
		/// Initializes a new instance of the DateCountry class.
		/// </summary>
		public DateCountry()
		{
			DateNum = 0;
			Country = "";
		}

		/// <summary>
		/// This method compares the DateCountry object to another object.
		/// </summary>
		/// <param name="other">The object of type DateCountry being compared
		/// to the DateCountry instance.</param>
		public int CompareTo(object other)
		{
			// Throws if other is not a DateCountry.
			DateCountry dc = (DateCountry)other;
			if (DateNum > dc.DateNum) 
			{
				return 1;
			}
			else if (DateNum == dc.DateNum) 
			{
				// Equal dates fall back to the culture-sensitive string order of Country, so equal
				// date and country give 0.
				return Country.CompareTo(dc.Country);
			}
			else return -1;
		}

		public int DateNum;
		public string Country;
	}
}
