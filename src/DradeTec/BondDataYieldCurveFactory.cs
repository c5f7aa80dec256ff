using System.Runtime.InteropServices;

namespace DradeTec
{
	[ClassInterface(ClassInterfaceType.None)]
	public class BondDataYieldCurveFactory : YieldCurveFactory
	{
		public BondDataYieldCurveFactory()
		{
		}

		//Created a YieldCurve using the BondData methodology - no interpolation
		public override IYieldCurve makeInstance()
		{
			// Returns a new curve on every call; nothing is cached or shared.
			return new BondDataYieldCurve();
		}
	}
}
