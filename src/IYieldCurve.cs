using System.Collections;

namespace DradeTec
{
	/// <summary>
	/// bond yield curve, basic implementation
	/// Models the time structure of interest rates.
	/// </summary>

	public enum YieldCurveType {
		fwdCurve, spotCurve, bondCurve 
	}

	public interface IYieldCurve
	{
		void SetStoredValue(string id, double value);
		/// <summary>
		/// Terms are whole months, the same unit GetRate takes.
		/// </summary>
		void SetInterestRate(int months, double rate);

		/// <summary>
		/// whichCurve picks a forward, spot or bond view of the same curve.
		/// </summary>
		double GetRate (YieldCurveType whichCurve, int months, 
			int compounding);
		// --- Parameters
		string StorageType
		{
			get;
			set;
		}

		IDictionary StoredValues
		{
			get;
		}

		// Compression functions to reduce memory use
		// unless you really have a lot of memory, make sure to implement this function
		void ReleaseMemory();
	}
}
