using System.Runtime.InteropServices;

namespace DradeTec
{
	[ClassInterface(ClassInterfaceType.None)]
	public class LinearInterpYieldCurveFactory : YieldCurveFactory
	{
		public LinearInterpYieldCurveFactory()
		{
		}

		//Created a YieldCurve using the Linear Interpolation methodology
		public override IYieldCurve makeInstance()
		{
			// A new curve is created per call; the factory keeps no state.
			return new LinearInterpYieldCurve();
		}
	}
}
