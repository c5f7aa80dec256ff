using System.Runtime.InteropServices;

namespace DradeTec
{
	[ClassInterface(ClassInterfaceType.None)]
	public class NSInterpYieldCurveFactory : YieldCurveFactory
	{
		public NSInterpYieldCurveFactory()
		{

		}

		//Created a YieldCurve using the Nelsen-Siegel Interpolation methodology
		public override IYieldCurve makeInstance()
		{
			// Each call returns its own curve; the factory holds no instances.
			return new NSInterpYieldCurve();
		}


	}
}
