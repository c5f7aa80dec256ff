/*
 * Fits a Nelson-Siegel curve with the decay fixed at 0.5 per year to stored spot rates keyed by
 * month. The fitted curve is then evaluated for months 0 to 360. One point gives a flat curve and
 * two points fit level and slope. Three or more fit level, slope and curvature exactly through the
 * first three keys in enumeration order. Stored rates are used as given, without any compounding
 * conversion. Forward rates come from the spot curve, and bond rates are built from it through
 * calcBondFromSpot.
 */
using System;
using System.Runtime.InteropServices;

namespace DradeTec
{
	[ClassInterface(ClassInterfaceType.None)]
	public class NSInterpYieldCurve : YieldCurve
	{
	
		public NSInterpYieldCurve()
		{
			storageType="NSInterp";
		}
		
		protected override void calcValues(YieldCurveType which)
		{
			int n,i;
			double[] dRates; int[] dPeriods; double beta0, beta1, tau, beta2;
			double[] temp1, temp2;
			double time;
			string tempstring;
			switch( which) 
			{
				case YieldCurveType.spotCurve:
					n = storedValues.Count;
					if ( n == 0 ) 
					{
						//no anchor points from which to do interpolation -> no rates to set
						//let's set all rates to zero
						spotRates = new double[361];
						for ( i = 0; i < 361; ++i ) {
							spotRates[i] = 0.0;
						}
						return;
					}
					
						dRates = new double[n];
						dPeriods = new int[n];
						temp1 = new double[n];
						temp2 = new double[n];
						i=0;
						foreach ( string sName in storedValues.Keys ) 
						{
							tempstring=sName.Substring(1);
							dPeriods[i] = Convert.ToInt32(tempstring);
							dRates[i] = (double) storedValues[sName];	
							i++;
						}
						
						// With a single point, beta1 and beta2 stay zero, so the whole curve
						// equals that rate.
						beta0=dRates[0];
						beta1=0.0;
						beta2=0.0;
						tau=0.5;

						if(n==2)
						{
							tau=0.5;
							beta2=0.0;
							// The slope loading is (1 - e^(-tau t))/(tau t), with t in years. For
							// example, 12 months gives (1 - e^-0.5)/0.5 ≈ 0.787.
							temp1[0]=((1.0-Math.Exp(-tau*dPeriods[0]/12.0)))/(tau*dPeriods[0]/12.0);
							temp1[1]=((1.0-Math.Exp(-tau*dPeriods[1]/12.0)))/(tau*dPeriods[1]/12.0);
							beta1=(dRates[1]-dRates[0])/(temp1[1]-temp1[0]);
							// The line passes through both points, so either one yields the same
							// beta0.
							if(dPeriods[0]>dPeriods[1]){beta0=dRates[0]-beta1*temp1[0];}else{beta0=dRates[1]-beta1*temp1[1];}
						}

						if(n>=3)
						{
							tau=0.5;
							temp1[0]=(1.0-Math.Exp(-tau*dPeriods[0]/12.0))/(tau*dPeriods[0]/12.0);
							temp1[1]=(1.0-Math.Exp(-tau*dPeriods[1]/12.0))/(tau*dPeriods[1]/12.0);
							temp1[2]=(1.0-Math.Exp(-tau*dPeriods[2]/12.0))/(tau*dPeriods[2]/12.0);

							temp2[0]=temp1[0]-Math.Exp(-tau*dPeriods[0]/12.0);
							temp2[1]=temp1[1]-Math.Exp(-tau*dPeriods[1]/12.0);
							temp2[2]=temp1[2]-Math.Exp(-tau*dPeriods[2]/12.0);

							// Subtracting the third equation from the first two removes beta0. The
							// remaining 2x2 system is then solved for beta2 by cross
							// multiplication.
							beta2=((dRates[0]-dRates[2])*(temp1[1]-temp1[2])-(dRates[1]-dRates[2])*(temp1[0]-temp1[2]))/((temp2[0]-temp2[2])*(temp1[1]-temp1[2])-(temp2[1]-temp2[2])*(temp1[0]-temp1[2]));

							beta1 = (dRates[0]-dRates[1]-beta2*temp2[0]+beta2*temp2[1])/(temp1[0]-temp1[1]);
							
							beta0=dRates[0]-beta1*temp1[0]-beta2*temp2[0];
							// The evaluation formula uses beta2/tau. Scaling by tau here makes it
							// reduce to beta1*L + beta2*(L - e^(-tau t)), which is the form that
							// was fitted.
							beta2=beta2*tau;
						}
					
						spotRates=new double[361];

						for(i=0;i<361;i++)
						{
							time=i/12.0;
							// Time zero would divide by zero in the loading, so month 0 uses a
							// tiny positive time instead.
							if(i==0){time=1.0/12000.0;}
							spotRates[i]=beta0+(beta1+beta2/tau)*((1-Math.Exp(-tau*time))/(tau*time))-beta2/tau*Math.Exp(-tau*time);
						}
					
					spotRatesAvail=true;
					break;
				

				case YieldCurveType.fwdCurve :
					if(!spotRatesAvail){calcValues(YieldCurveType.spotCurve);}
					calcForwardFromSpot();
					break;
				
				case YieldCurveType.bondCurve:
					if(!spotRatesAvail){calcValues(YieldCurveType.spotCurve);}
					calcBondFromSpot();
					break;
			
				default:
					break;
			}
		}	
	}
}
