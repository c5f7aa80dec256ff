/*
 * Interpolates stored monthly bond yields with a monotone cubic Hermite spline and fills the bond
 * curve for months 0 to 360. Spot and forward rates are then derived through the base class chain.
 * The stored quotes are converted to annual effective rates and sorted. When the last anchor falls
 * before month 360, an extra anchor at month 361 is extrapolated from a least-squares fit. Segment
 * slopes become tangents, and those are limited so that each segment keeps the direction of its
 * data. Any exception during fitting leaves bondRatesAvail false.
 */
using System;
using System.Runtime.InteropServices;

namespace DradeTec
{
	[ClassInterface(ClassInterfaceType.None)]
	public class CubicInterpYieldCurve : YieldCurve
	{
		public CubicInterpYieldCurve()
		{
			storageType = "CubicInterp";
		}

        //Methods
		//Cubic interpolation of k-year interest rate: h(t)=c0+c1t+c2t^2+c3t^3, where t is time in months
		//uses closing points as a matrix of the form
		//n0 n1 .... nx
		//r0 r1 .... rx
		//x=k-1 th closing point
		protected override void calcValues(YieldCurveType which)
        {
			int i,j,len;
			int[] temp;
			int[] temp1;
			double[] r, s, m;
			double apar;
			string tempstring;
            switch( which ) 
			{				
                case YieldCurveType.bondCurve:

					// Fewer than two stored points leave nothing to interpolate, so every month
					// gets zero.
					len = storedValues.Count;
					if ( len < 2 ) 
					{
						//no anchor points to make linear interpolation out of
						//no values to return
						bondRates = new double[361];
						for ( i = 0; i < 361; ++i ) {
							bondRates[i] = 0.0;
						}
					}
					else 
					{	
						temp = new int[len];
						bondRates = newBondRates();
						// temp1, r, s and m have one spare slot for the optional month-361 anchor.
						temp1 = new int[len+1];
						r = new double[len+1];
						s = new double[len+1]; 
						m = new double[len+1];

						i=0;
						foreach ( string sName in storedValues.Keys ) 
						{
							tempstring=sName.Substring(1);
							temp[i] = Convert.ToInt32(tempstring);
							temp1[i]=temp[i];

							bondRates[temp[i]] = (double) storedValues[sName];
							r[i]=(double) storedValues[sName];
							// Anchor months keep their own converted values, and the spline loop
							// below never overwrites them.
							bondRates[temp[i]]=(Math.Pow((1.0+bondRates[temp[i]]/2.0),2.0)-1.0);
							r[i]=(Math.Pow((1.0+r[i]/2.0),2.0)-1.0);
							i++;
						}
						Array.Sort(temp);
						// Sorts the months in temp1 and moves each rate in r along with its month,
						// so each rate stays matched to its month.
						Array.Sort(temp1, r, 0, len);
								
						double sum1=0;
						double sum2=0;
						double sum3=0;
						double sum4=0;
						bondRatesAvail=true;
						// Fits r = beta0 + beta1/month by least squares over all anchors. The
						// fitted value at month 361 then closes the last segment, so months up to
						// 360 can be filled.
						if(temp1[len-1]<360){
							try{
								i=0;
								for(i=0;i<len;i++)
								{				
									sum1=sum1+r[i];
									sum2=sum2+(1.0/(double)temp1[i]);
									sum4=sum4+(r[i]/(double)temp1[i]);
									sum3=sum3+(1.0/(Math.Pow((double)temp1[i],2.0)));				
								}
				
								double beta1 =(len*sum4 - sum1*sum2)/(len*sum3-(Math.Pow(sum2,2.0)));
								double beta0 =(sum2*sum4 - sum1*sum3)/(Math.Pow(sum2,2.0)-len*sum3);
					
								r[len]=beta0+beta1*1.0/361.0;
								temp1[len]=361;
							}
							catch(Exception){bondRatesAvail=false;}
						}
						else
						{
							len--; //no extra point: the last closing point ends the last segment
						}
						
						try{
							for(i=0;i<len;i++)
							{				
								// s holds the secant slope of each segment, in rate per month.
								s[i]=(r[i+1]-r[i])/(temp1[i+1]-temp1[i]);					
							}
						
							// The end tangents copy the adjacent secant, and each interior tangent
							// is the average of the two secants next to it.
							m[0]=s[0];
							m[len]=s[len-1];
							for(i=1;i<len;i++)
							{				
								m[i]=(s[i-1]+s[i])/2.0;
							}
				
					
							for(i=0;i<len;i++)
							{
								// A flat segment or a zero tangent forces the next tangent to
								// zero.
								if(Math.Abs(m[i])<0.000000001 || (Math.Abs(s[i])<0.00000001) ){m[i+1]=0;}
								else{
									double coef,coef1;
									if(Math.Abs(s[i])>0.000000001 ){coef=m[i]/s[i];}else{coef=3.1;}
									if(Math.Abs(s[i])>0.000000001 ){coef1=m[i+1]/s[i];}else{coef1=3.1;}
									double abval=Math.Pow(coef,2.0)+Math.Pow(coef1,2.0);
				
									// When (m[i]/s)^2 + (m[i+1]/s)^2 exceeds 9, both tangents are
									// scaled down onto the circle of radius 3. For example, ratios
									// of 3 and 3 give 18, and apar = 3/sqrt(18) ≈ 0.707, so each
									// tangent becomes about 2.12 times s.
									if(abval>9)
									{
										if(Math.Abs(s[i])>0.000000001 ){apar=3/Math.Pow(abval,0.5);}else{apar=0;}
										if(apar==0)
										{
											m[i]=0;
											m[i+1]=0;
										}
										else
										{
											m[i]=apar*coef*s[i];
											m[i+1]=apar*coef1*s[i];
										}
									}
								}
							}
						}
						catch(Exception){bondRatesAvail=false;}

						
					
						// Months before the first anchor are extrapolated linearly along the line
						// through the first two anchors.
						for ( i = 0; i < temp[0]; ++i ) {
							bondRates[i] = bondRates[temp[0]]+((double)(i-temp[0])/(double)(temp[1]-temp[0])*(bondRates[temp[1]]-bondRates[temp[0]]));		
						}
						
												
						try{
							for(i=0;i<len;i++){
								for(j=temp1[i]+1;j<temp1[(i+1)];j++)
								{
									// Month 361 only shapes the last segment, so no value is
									// written past 360.
									if(j>360) break;
									double intervalLength=temp1[i+1]-temp1[i];
									double t=((double)j-(double)temp1[i])/intervalLength;
									// Cubic Hermite form with basis (1+2t)(1-t)^2, t(1-t)^2,
									// t^2(3-2t) and t^2(t-1). The tangents are multiplied by the
									// segment length because t runs from 0 to 1.
									bondRates[j]=r[i]*(1.0+2.0*t)*(Math.Pow((1.0-t),2.0))+intervalLength*m[i]*t*Math.Pow((1.0-t),2.0)+r[i+1]*t*t*(3.0-2.0*t)+intervalLength*m[i+1]*t*t*(t-1.0);
								}
							}
						}
						catch(Exception){bondRatesAvail=false;}
					}			
					break;
				
				
				case YieldCurveType.fwdCurve:
					if(!spotRatesAvail){ calcValues(YieldCurveType.spotCurve); }

					calcForwardFromSpot();
					break;

				case YieldCurveType.spotCurve:
					if(!bondRatesAvail){ calcValues(YieldCurveType.bondCurve); }
					calcSpotFromBond();
					break;

				default:
					break;
			}        
        }
    }
}
