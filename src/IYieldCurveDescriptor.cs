namespace DradeTec
{
	/// <summary>
	/// A means to store the parameters that are required to create a yield curve:
	///  the name of the curve
	///  its quality (nominal, high yield)
	///  its quality ranking (for high yield curves, anyway - like the various
	///   junk bond indices)
	///  the type of curve (in memory, remote process, whatever) used by the factory
	/// </summary>
	public interface IYieldCurveDescriptor
	{
		string Name
		{
			get;
			set;
		}

		string QualityScale
		{
			get;
			set;
		}

		string QualityLevel
		{
			get;
			set;
		}

		/// <summary>
		/// Per the summary, the factory uses this to choose the kind of curve it creates.
		/// </summary>
		string StorageType
		{
			get;
			set;
		}
	}
}
