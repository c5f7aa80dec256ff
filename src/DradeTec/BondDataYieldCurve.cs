/*
 * Builds a yield curve from stored bond yields keyed by month, with no interpolation: only stored
 * months get a value and every other month stays 0.0. Spot rates are derived from the bond curve,
 * and forward rates from the spot curve, each case first computing its missing prerequisite.
 */
using System;
using System.Runtime.InteropServices;

namespace DradeTec
{
	[ClassInterface(ClassInterfaceType.None)]
	public class BondDataYieldCurve : YieldCurve
	{
		public BondDataYieldCurve()
		{
			storageType = "BondData";
		}

        //Methods
        protected override void calcValues(YieldCurveType which)
        {
			int i;
			string tempstring;
			switch( which ) 
			{
				case YieldCurveType.fwdCurve :
                    if(!spotRatesAvail){calcValues(YieldCurveType.spotCurve);}
					calcForwardFromSpot();
					break;
				case YieldCurveType.spotCurve:
					if(!bondRatesAvail){calcValues(YieldCurveType.bondCurve);}
					calcSpotFromBond();
					break;
				case YieldCurveType.bondCurve:
					bondRates = newBondRates();
					foreach ( string sName in storedValues.Keys ) 
					{
						// Keys have the form "#" plus a month count, as SetInterestRate writes
						// them, so dropping the first character leaves the month.
						tempstring=sName.Substring(1);
						i=Convert.ToInt32(tempstring);
						bondRates[i] = (double) storedValues[sName];
						// Turns a semiannual quote into an annual effective rate, e.g. 0.06
						// becomes 1.03^2 - 1 = 0.0609.
						bondRates[i] = (Math.Pow((1.0+bondRates[i]/2.0),2.0)-1.0);
					}
					bondRatesAvail=true;
					break;
				default:
					break;
			}
        }
    }
}
