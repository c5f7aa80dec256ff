/*
 * A placeholder curve that ignores any stored values and returns 0.0 for every month of the
 * forward, spot and bond curves. Each array is allocated on the first request and then flagged as
 * available, so later requests reuse it.
 */
using System.Runtime.InteropServices;

namespace DradeTec
{
	[ClassInterface(ClassInterfaceType.None)]
	public class EmptyYieldCurve : YieldCurve
	{
		public EmptyYieldCurve()
		{
			storageType = "Empty";
		}

        //Methods
        protected override void calcValues(YieldCurveType which)
        {
			int i;
			switch( which ) 
			{

				case YieldCurveType.spotCurve:
					if(!spotRatesAvail) 
					{
						spotRates = new double[361];
						for ( i = 0; i < 361; ++i ) {
							spotRates[i] = 0.0;
						}				
						spotRatesAvail=true;
					}
					break;

				case YieldCurveType.fwdCurve:
					if(!fwdRatesAvail) 
					{
						fwdRates = new double[361];
						for ( i = 0; i < 361; ++i ) {
							fwdRates[i] = 0.0;
						}
						fwdRatesAvail=true;
					}
					break;

				case YieldCurveType.bondCurve:
					if(!bondRatesAvail) 
					{
						bondRates = new double[361];
						for ( i = 0; i < 361; ++i ) {
							bondRates[i] = 0.0;
						}
						bondRatesAvail=true;
					}
					break;

				default:
					return;
            }
        }
    }
}
