/*
 * Fills the bond curve for months 0 to 360 by straight-line interpolation between the stored
 * monthly yields. The ends are extended along the first and last segments. Spot and forward rates
 * come from the base class chain, and each case computes its missing prerequisite first.
 */
using System;
using System.Runtime.InteropServices;

namespace DradeTec
{
	[ClassInterface(ClassInterfaceType.None)]
	public class LinearInterpYieldCurve : YieldCurve
	{
		public LinearInterpYieldCurve()
		{
			storageType = "LinearInterp";
		}


        protected override void calcValues(YieldCurveType which)
        {
			int i, j,len;
			int[] temp;
			string tempstring;
			switch( which ) 
			{
				case YieldCurveType.bondCurve:
					len = storedValues.Count;
					// With fewer than two points no line can be drawn, so all months are zero.
					if ( len < 2 ) 
					{
						//no anchor points to make linear interpolation out of
						//no values to return
						bondRates = new double[361];
						for ( i = 0; i < 361; ++i ) {
							bondRates[i] = 0.0;
						}
						return;
					}
					else 
					{		
						temp = new int[len];
						bondRates = newBondRates();
						i=0;
						foreach ( string sName in storedValues.Keys ) 
						{
							tempstring=sName.Substring(1);
							temp[i] = Convert.ToInt32(tempstring);
							bondRates[temp[i]] = (double) storedValues[sName];
							// Converts each semiannual quote to an annual effective rate, stored
							// at its month, before the months are sorted.
							bondRates[temp[i]] = (Math.Pow((1.0+bondRates[temp[i]]/2.0),2.0)-1.0);
							i++;
						}
						Array.Sort(temp);

						// Extends the first segment backward. For example, with anchors at month
						// 12 of 0.05 and month 24 of 0.06, month 0 gets 0.05 + (-12/12)*0.01 =
						// 0.04.
						for ( i = 0; i < temp[0]; ++i ) {
							bondRates[i] = bondRates[temp[0]]+((double)(i-temp[0])/(double)(temp[1]-temp[0])*(bondRates[temp[1]]-bondRates[temp[0]]));		
						}

						for ( i = 0; i < len-1; ++i ) 
						{
							for ( j = temp[i]+1; j < temp[i+1]; ++j ) 
							{
								// Months strictly between two anchors lie on the straight line
								// joining them.
								bondRates[j] = bondRates[temp[i]]+((double)(j-temp[i])/(double)(temp[i+1]-temp[i])*(bondRates[temp[i+1]]-bondRates[temp[i]]));		
							}
						}

						// Extends the last segment forward to month 360. The loop starts at the
						// last anchor, which evaluates to its own value.
						for ( i = temp[len-1]; i < 361; ++i ) {
							bondRates[i] = bondRates[temp[len-1]]+((double)(i-temp[len-1])/(double)(temp[len-1]-temp[len-2])*(bondRates[temp[len-1]]-bondRates[temp[len-2]]));
						}
					}
					bondRatesAvail=true;
					break;
			
				case YieldCurveType.fwdCurve :
					if(!spotRatesAvail){calcValues(YieldCurveType.spotCurve);}
					calcForwardFromSpot();
					break;

				case YieldCurveType.spotCurve:
					if(!bondRatesAvail){calcValues(YieldCurveType.bondCurve);}
					calcSpotFromBond();
					break;

				default:
					break;
			}
        }
    }
}
