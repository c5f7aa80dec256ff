using System.Runtime.InteropServices;

namespace DradeTec
{
	/// <summary>
	/// COM clients see only the implemented interfaces; no class interface is generated.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	public abstract class YieldCurveFactory : IYieldCurveFactory
	{
		// Methods
		protected YieldCurveFactory()
		{
			//Empty constructor
		}	
		
		//Created a YieldCurve using the current methodology
		public abstract IYieldCurve makeInstance();


	}
}
