using System;
using System.Collections.Specialized;
using System.Runtime.InteropServices;

namespace DradeTec
{
	/// <summary>
	/// With no class interface, COM clients reach this type only through IYieldCurve.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	public abstract class YieldCurve : IYieldCurve
	{
		protected string storageType;
		protected ListDictionary storedValues;	//a dictionary of (string, double) pairs

		//memory to store calculated values
		//[i] is the rate for i months forward
		protected double[] fwdRates;
		protected double[] spotRates;
		protected double[] bondRates;
		protected bool fwdRatesAvail;
		protected bool spotRatesAvail;
		protected bool bondRatesAvail;

		public YieldCurve()
		{
			fwdRatesAvail = false;
			spotRatesAvail = false;
			bondRatesAvail=false;
			storedValues = new ListDictionary();
		}

		//add a nameValue pair to the Dictionary
		public void SetStoredValue(string id, double value)
		{
			// ListDictionary.Add throws ArgumentException on a key already present, so each id can
			// be set only once per curve.
			storedValues.Add(id, value);
		}

		public void SetInterestRate(int months, double rate)
		{
			// Month points are keyed "#" plus the month count, e.g. "#24"; newBondRates parses the
			// text after "#" back into a month.
			storedValues.Add("#"+months.ToString(), rate);
		}

		public string StorageType 
		{
			get {return storageType;}
			set {storageType = value;}
		}

		public System.Collections.IDictionary StoredValues 
		{
			get {return storedValues;}
		}

        public double GetRate(YieldCurveType whichCurve, int months, int compounding)
        {
			// Every rate array holds months 0 to 360, so months are clamped into that range before
			// indexing.
			if ( months > 360 ) months = 360; //look out for off by one's
			if ( months < 0 ) months = 0;
			double res=0.0;
			switch( whichCurve ) 
			{
				case YieldCurveType.fwdCurve:
					// Rates are computed on first use and kept until ReleaseMemory; calcValues
					// must have filled the array that is read next.
					if(!fwdRatesAvail) {calcValues(whichCurve);}
					res=fwdRates[months];
					break;
				case YieldCurveType.spotCurve:
					if(!spotRatesAvail) {calcValues(whichCurve);}
					res=spotRates[months];
					break;
				case YieldCurveType.bondCurve:
					if(!bondRatesAvail) {calcValues(whichCurve);}
					res=bondRates[months];
					break;
				default:
					res = 0.0; //whatever was specified, return 0.0.
					break;
			}
			// Stored rates are annual effective; this gives the nominal rate compounded that many
			// times a year: 0.0404 at 2 gives (sqrt(1.0404) - 1) × 2 = 0.04.
			if(compounding!=1)
			{
				res=(Math.Pow(1.0+res,1.0/(double)compounding)-1.0)*compounding;				
			}
			return res;
		}


		//transform the forward rates into spot rates or the other way around
		protected void calcSpotFromForward()
		{
			int i;double y;
			double prodgrowth=1;
			spotRates = new double[361];
			spotRates[0]=fwdRates[0];
			for(i=1;i<361;i++)
			{
				// Each month grows by (1 + forward)^(1/12); spot is the i/12-th root of the growth
				// so far, so a flat 4% forward gives a flat 4% spot.
				prodgrowth*=Math.Pow(1+fwdRates[i],0.0833333333);

				y=(double)i/12; //the number of years 
				spotRates[i]=(Math.Pow(prodgrowth,1/y)-1);	
			}
			spotRatesAvail=true;		
		}

		protected void calcForwardFromSpot()
		{
			int i;double y;
			fwdRates = new double[361];
			fwdRates[0]=spotRates[0];
			for(i=1;i<361;i++)
			{
				y=(double)i/12; //the number of years 
				// Inverse of calcSpotFromForward: growth to month i over growth to month i-1,
				// raised to the 12th, is that month's forward as an annual rate.
				fwdRates[i]= Math.Pow((1+spotRates[i]),y)/Math.Pow((1+spotRates[i-1]),y-0.0833333333);
				fwdRates[i]=Math.Pow(fwdRates[i],12)-1;
			}
			fwdRatesAvail=true;
		}

		//costruct bond curve from spot curve
		//each bond has coupon rate equal to spot rate and is sold at par
		protected void calcBondFromSpot()
		{
			int m, k,j;
			double yearsToPayment;double discountedPayment;
			double[] bDiscountedCashFlows = new double[6];

			for(k=0;k<6;k++){bDiscountedCashFlows[k]=0;}//initialize the array

			bondRates = new double[361];
			bondRates[0]=spotRates[0]; //bonds with 1month expiration are treated like spot rates with same time to expiration
			for(m=1;m<361;m++)
			{
				yearsToPayment=m/12.0; //in years
				discountedPayment=Math.Pow(1.0+spotRates[m],-yearsToPayment);//discount factor

				// j is the month's place in its half-year, 1 to 6; slot k = j-1 sums half the
				// discount factors of months m, m-6, m-12 and so on, the coupon dates of a bond
				// maturing at m. m must therefore run upward.
				j=(1+((m-1)%6));
			
				double rightpart=Math.Pow(1+(bondRates[m-1]/2.0),(6-j)/6.0);
			
				k=j-1;
				bDiscountedCashFlows[k]=bDiscountedCashFlows[k]+discountedPayment/2.0;
				// Par condition solved for the semiannual coupon: price less the discounted
				// redemption, over the discounted coupons.
				bondRates[m]=(((rightpart)-(discountedPayment)) / (bDiscountedCashFlows[k]));

				// Semiannual coupon rate to annual effective: 0.04 gives 1.02^2 - 1 = 0.0404. The
				// next month's rightpart reads this converted value.
				bondRates[m] = (Math.Pow((1.0+bondRates[m]/2.0),2.0)-1.0);
			} 
			bondRatesAvail=true;
		}

		protected void calcSpotFromBond()
		{
			int m, k,j;
			double yearsToPayment;double discountedPayment;
			double[] sDiscountedCashFlows = new double[6];
			
			for(k=0;k<6;k++){sDiscountedCashFlows[k]=0;}//initialize the array

			spotRates = new double[361];
			
			// Months 0 to 6 take the bond rate as the spot rate; the loop below needs the spot
			// rate six months earlier.
			for(m=0;m<7;m++)
			{
				spotRates[m]=bondRates[m];
			}


			for(m=7;m<361;m++)
			{
				yearsToPayment=m/12.0; //in years
				discountedPayment=Math.Pow(1.0+spotRates[m-6],-(yearsToPayment-0.5));//discount factor

				j=(1+((m-1)%6));
				double rightpart;

				double bondPayment = bondRates[m];
				// Undoes the annual-effective conversion of calcBondFromSpot, giving back the
				// semiannual coupon rate.
				double bondPlusSpot=2.0*(Math.Pow(1.0+bondPayment,0.5)-1.0);
			
				rightpart=Math.Pow((1+bondPlusSpot/2.0),(6-j)/6.0);
			
				k=j-1;
				sDiscountedCashFlows[k]=sDiscountedCashFlows[k]+discountedPayment/2.0;
				// Par condition solved for the discount factor at m, the earlier coupons being
				// discounted with spot rates already found.
				discountedPayment=( (rightpart)-(sDiscountedCashFlows[k]*bondPlusSpot) ) / (1+bondPlusSpot/2.0);

				spotRates[m]=(Math.Pow(discountedPayment,-1.0/yearsToPayment)-1.0);
			} 
			spotRatesAvail=true;
		}

		/// <summary>
		/// Returns a new array for the bond rates of months 0 to 360 and of every stored month beyond
		/// </summary>
		protected double[] newBondRates()
		{
			// Length is max(360, highest stored month) + 1, so points at 12 and 480 give 481
			// entries. A key without an integer after its first character makes Convert.ToInt32
			// throw.
			int last = 360;
			foreach (string sName in storedValues.Keys)
			{
				last = Math.Max(last, Convert.ToInt32(sName.Substring(1)));
			}
			return new double[last + 1];
		}

		/// <summary>
		/// Frees memory set aside for values by the Yield Curve
		/// </summary>
		public void ReleaseMemory()
		{
			// Stored values survive, so the next GetRate rebuilds the arrays through calcValues.
			fwdRates=null;
			spotRates=null;
			bondRates=null;
			fwdRatesAvail=false;
			spotRatesAvail=false;
			bondRatesAvail=false;
		}

        /// <summary>
        /// Must leave the array for which with at least 361 entries; the calc helpers set the
        /// matching flag.
        /// </summary>
        protected abstract void calcValues(YieldCurveType which);
    }
}
