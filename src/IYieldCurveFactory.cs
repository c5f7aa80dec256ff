namespace DradeTec
{
	/// <summary>
	/// Used to instantiate yield curves: a yield curve factory reads
	/// a data store identified by the description, returning a runtime instance
	/// of the yield curve.
	/// </summary>
	public interface IYieldCurveFactory
	{
		/// <summary>
		/// This takes no arguments, so the factory must already hold the description it reads.
		/// </summary>
		IYieldCurve makeInstance();
	}
}
