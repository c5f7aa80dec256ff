using System.Runtime.InteropServices;

namespace DradeTec
{
	[ClassInterface(ClassInterfaceType.None)]
	public class NelsonSiegelYieldCurveFactory : YieldCurveFactory
	{
		public NelsonSiegelYieldCurveFactory()
		{

		}

		//Created a YieldCurve using the Nelson Siegel methodology
		public override IYieldCurve makeInstance()
		{
			// A separate curve is built per call, with no caching here.
			return new NelsonSiegelYieldCurve();
		}
	}
}
