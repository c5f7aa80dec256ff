using System.Runtime.InteropServices;

namespace DradeTec
{
	[ClassInterface(ClassInterfaceType.None)]
	public class CubicInterpYieldCurveFactory : YieldCurveFactory
	{
		public CubicInterpYieldCurveFactory()
		{
		}

		//Created a YieldCurve using the Cubic Interpolation methodology
		public override IYieldCurve makeInstance()
		{
			// Each call builds a separate curve, so callers never share one instance.
			return new CubicInterpYieldCurve();
		}
	}
}
