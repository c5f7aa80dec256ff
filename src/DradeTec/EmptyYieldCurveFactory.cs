using System.Runtime.InteropServices;

namespace DradeTec
{
	[ClassInterface(ClassInterfaceType.None)]
	public class EmptyYieldCurveFactory : YieldCurveFactory
	{
		public EmptyYieldCurveFactory()
		{

		}

		//Created a YieldCurve using the Empty methodology
		public override IYieldCurve makeInstance()
		{
			// Returns a new empty curve each time; no instance is reused.
			return new EmptyYieldCurve();
		}
	}
}
