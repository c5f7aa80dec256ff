/*
 * Evaluates a Nelson-Siegel spot curve for months 0 to 360 from four stored parameters: b0, b1, b2
 * and k. Forward rates come from the spot curve, and bond rates are built from it through
 * calcBondFromSpot.
 */
using System;
using System.Runtime.InteropServices;

namespace DradeTec
{
	[ClassInterface(ClassInterfaceType.None)]
	public class NelsonSiegelYieldCurve : YieldCurve
	{	
		public NelsonSiegelYieldCurve()
		{
			storageType="Nelson-Siegel";
		}

        protected override void calcValues(YieldCurveType which)
        {
			int i;				
			double beta0, beta1, beta2, tau, time;

			switch( which) 
			{
				case YieldCurveType.spotCurve:
					// If any of the four parameters is missing, every spot rate is zero.
					if( ! ( storedValues.Contains("b0") && storedValues.Contains("b1")
						 && storedValues.Contains("b2") && storedValues.Contains("k")) ) 
					{
						//no anchor points from which to do interpolation -> no rates to set
						//let's set all rates to zero
						spotRates = new double[361];
						for ( i = 0; i < 361; i++ ) {
							spotRates[i] = 0.0;
						}
						return;
					}

					beta0 = (double) storedValues["b0"];
					beta1 = (double) storedValues["b1"];
					beta2 = (double) storedValues["b2"];
					tau   = (double) storedValues["k"];
								
					spotRates=new double[361];

					for(i=0;i<361;i++)
					{
						time=i/12.0;
						// Month 0 would give 0/0 in the loading, so a tiny positive time is used
						// instead.
						if(i==0){time=1.0/12000.0;}
						// The result equals b0 + b1*L + (b2/k)*(L - e^(-k t)), so the stored b2
						// acts on the curvature term divided by k.
						spotRates[i]=beta0+(beta1+beta2/tau)*((1-Math.Exp(-tau*time))/(tau*time))-beta2/tau*Math.Exp(-tau*time);
					}
					break;

				case YieldCurveType.fwdCurve:
					if(!spotRatesAvail){calcValues(YieldCurveType.spotCurve);}
					calcForwardFromSpot();
					break;

				case YieldCurveType.bondCurve:
					if(!spotRatesAvail){ calcValues(YieldCurveType.spotCurve);}
					calcBondFromSpot();
					break;

				default:
					break;
			}
		}
	}
}
