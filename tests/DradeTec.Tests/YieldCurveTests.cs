/*
 * Checks each yield curve kind through IYieldCurve alone. Rates are set as pairs of months and
 * semi-annual bond yields, or as named parameters for Nelson-Siegel, and are read back by curve
 * type, months and compounding. With compounding 1 the expected values are annual effective rates,
 * worked by hand or through Annual. The interpolating kinds are checked at their points, between
 * them and beyond their ends, and the spot, forward and bond curves are checked against one
 * another.
 */
using System;
using DradeTec;
using Xunit;

namespace DradeTec.Tests
{
	public class YieldCurveTests
	{
		/// <summary>
		/// monthRatePairs alternates months and rates, so (12, 0.02, 24, 0.04) sets two points; an
		/// odd count fails on the missing last rate.
		/// </summary>
		static IYieldCurve MakeCurve(IYieldCurveFactory aFactory, params double[] monthRatePairs)
		{
			IYieldCurve yc = aFactory.makeInstance();
			for (int i = 0; i < monthRatePairs.Length; i += 2)
			{
				yc.SetInterestRate((int)monthRatePairs[i], monthRatePairs[i + 1]);
			}
			return yc;
		}

		// semi-annual bond yield as the annual effective rate that the curves answer
		static double Annual(double aRate)
		{
			// For example 0.04 gives 1.02² − 1 = 0.0404.
			return Math.Pow(1.0 + aRate / 2.0, 2.0) - 1.0;
		}

		[Fact]
		public void LinearInterpIsLinearBetweenAndBeyondItsPoints()
		{
			IYieldCurve yc = MakeCurve(new LinearInterpYieldCurveFactory(), 12, 0.02, 24, 0.04);
			Assert.Equal("LinearInterp", yc.StorageType);
			Assert.Equal(Annual(0.02), yc.GetRate(YieldCurveType.bondCurve, 12, 1), 12);
			// 18 is halfway between 12 and 24, so the rate is their mean; 36 and 0 lie 12 months
			// past either end, on the line extended.
			Assert.Equal((Annual(0.02) + Annual(0.04)) / 2, yc.GetRate(YieldCurveType.bondCurve, 18, 1), 12);
			Assert.Equal(2 * Annual(0.04) - Annual(0.02), yc.GetRate(YieldCurveType.bondCurve, 36, 1), 12);
			Assert.Equal(2 * Annual(0.02) - Annual(0.04), yc.GetRate(YieldCurveType.bondCurve, 0, 1), 12);
			IYieldCurve longer = MakeCurve(new LinearInterpYieldCurveFactory(), 12, 0.02, 480, 0.05);
			// 246 is halfway between 12 and 480, so a point past 360 months still interpolates
			// linearly.
			Assert.Equal((Annual(0.02) + Annual(0.05)) / 2, longer.GetRate(YieldCurveType.bondCurve, 246, 1), 12);
		}

		[Fact]
		public void CubicInterpIsMonotoneHermiteBetweenItsPoints()
		{
			IYieldCurve yc = MakeCurve(new CubicInterpYieldCurveFactory(), 12, 0.02, 24, 0.03, 60, 0.05);
			Assert.Equal(Annual(0.03), yc.GetRate(YieldCurveType.bondCurve, 24, 1), 12);
			// tangents 0.00084375 at 12 and 0.000705208 at 24 (means of the slopes beside)
			Assert.Equal(0.0253703125, yc.GetRate(YieldCurveType.bondCurve, 18, 1), 9);
			double previous = yc.GetRate(YieldCurveType.bondCurve, 12, 1);
			for (int m = 13; m <= 60; m++)
			{
				double rate = yc.GetRate(YieldCurveType.bondCurve, m, 1);
				Assert.True(rate > previous);
				previous = rate;
			}
			// two points, the tangents at both are their secant: a straight line, whatever their order and up to or past 360
			IYieldCurve to360 = MakeCurve(new CubicInterpYieldCurveFactory(), 360, 0.05, 12, 0.02);
			Assert.Equal((Annual(0.02) + Annual(0.05)) / 2, to360.GetRate(YieldCurveType.bondCurve, 186, 1), 12);
			IYieldCurve past360 = MakeCurve(new CubicInterpYieldCurveFactory(), 12, 0.02, 480, 0.05);
			Assert.Equal((Annual(0.02) + Annual(0.05)) / 2, past360.GetRate(YieldCurveType.bondCurve, 246, 1), 12);
		}

		[Fact]
		public void BondDataGivesItsPointsOnly()
		{
			IYieldCurve yc = MakeCurve(new BondDataYieldCurveFactory(), 12, 0.02, 24, 0.04, 480, 0.05);
			Assert.Equal(Annual(0.04), yc.GetRate(YieldCurveType.bondCurve, 24, 1), 12);
			// 18 months lies between points and answers zero, not an interpolated value.
			Assert.Equal(0.0, yc.GetRate(YieldCurveType.bondCurve, 18, 1));
		}

		[Fact]
		public void NSInterpPassesThroughOneOrTwoPoints()
		{
			IYieldCurve one = MakeCurve(new NSInterpYieldCurveFactory(), 24, 0.05);
			Assert.Equal(0.05, one.GetRate(YieldCurveType.spotCurve, 3, 1), 12);
			Assert.Equal(0.05, one.GetRate(YieldCurveType.spotCurve, 240, 1), 12);
			IYieldCurve two = MakeCurve(new NSInterpYieldCurveFactory(), 12, 0.02, 60, 0.03);
			Assert.Equal(0.02, two.GetRate(YieldCurveType.spotCurve, 12, 1), 12);
			Assert.Equal(0.03, two.GetRate(YieldCurveType.spotCurve, 60, 1), 12);
		}

		[Fact]
		public void NelsonSiegelComputesSpotRatesFromItsParameters()
		{
			IYieldCurve yc = new NelsonSiegelYieldCurveFactory().makeInstance();
			yc.SetStoredValue("b0", 0.04);
			yc.SetStoredValue("b1", -0.02);
			yc.SetStoredValue("b2", 0.005);
			yc.SetStoredValue("k", 0.5);
			// t = 10 years: 0.04 + (b1 + b2/k) * (1 - e^-5) / 5 - b2/k * e^-5
			Assert.Equal(0.0379460964, yc.GetRate(YieldCurveType.spotCurve, 120, 1), 9);
		}

		[Fact]
		public void EmptyCurveIsZeroEverywhere()
		{
			IYieldCurve yc = new EmptyYieldCurveFactory().makeInstance();
			foreach (YieldCurveType t in Enum.GetValues(typeof(YieldCurveType)))
			{
				Assert.Equal(0.0, yc.GetRate(t, 60, 1));
			}
		}

		[Fact]
		public void FlatBondCurveGivesTheSameSpotAndForwardRates()
		{
			IYieldCurve yc = MakeCurve(new LinearInterpYieldCurveFactory(), 12, 0.04, 24, 0.04);
			foreach (int m in new int[] { 1, 7, 120, 360 })
			{
				// With the bond curve flat at 0.0404 annual, the spot and forward rates equal it
				// at every month tested.
				Assert.Equal(0.0404, yc.GetRate(YieldCurveType.spotCurve, m, 1), 9);
				Assert.Equal(0.0404, yc.GetRate(YieldCurveType.fwdCurve, m, 1), 9);
			}
		}

		[Fact]
		public void ForwardRatesChainSpotRatesOfARisingCurve()
		{
			IYieldCurve yc = MakeCurve(new LinearInterpYieldCurveFactory(), 12, 0.02, 120, 0.05);
			double s59 = yc.GetRate(YieldCurveType.spotCurve, 59, 1);
			double s60 = yc.GetRate(YieldCurveType.spotCurve, 60, 1);
			double f60 = yc.GetRate(YieldCurveType.fwdCurve, 60, 1);
			Assert.True(s60 > yc.GetRate(YieldCurveType.bondCurve, 60, 1));
			// f60 is the one-month rate from month 59 to 60: growing at s59 for 59 months and then
			// at f60 for one month must equal growing at s60 for five years.
			Assert.Equal(Math.Pow(1 + s60, 5.0), Math.Pow(1 + s59, 59 / 12.0) * Math.Pow(1 + f60, 1 / 12.0), 8);
		}

		[Fact]
		public void FlatSpotCurveGivesTheSameBondRates()
		{
			IYieldCurve yc = MakeCurve(new NSInterpYieldCurveFactory(), 24, 0.05);
			Assert.Equal(0.05, yc.GetRate(YieldCurveType.bondCurve, 60, 1), 9);
			Assert.Equal(0.05, yc.GetRate(YieldCurveType.bondCurve, 360, 1), 9);
		}

		[Fact]
		public void CompoundingAndMonthsOutOfRange()
		{
			IYieldCurve yc = MakeCurve(new LinearInterpYieldCurveFactory(), 12, 0.02, 24, 0.04);
			// Compounding 2 gives back the semi-annual 0.04 as it was set; 500 months answers as
			// 360, and −3 months as 0.
			Assert.Equal(0.04, yc.GetRate(YieldCurveType.bondCurve, 24, 2), 12);
			Assert.Equal(yc.GetRate(YieldCurveType.bondCurve, 360, 1), yc.GetRate(YieldCurveType.bondCurve, 500, 1));
			Assert.Equal(yc.GetRate(YieldCurveType.spotCurve, 0, 1), yc.GetRate(YieldCurveType.spotCurve, -3, 1));
		}

		[Fact]
		public void NelsonSiegelHasNoNaNAtAnyMonth()
		{
			IYieldCurve yc = new NelsonSiegelYieldCurveFactory().makeInstance();
			yc.SetStoredValue("b0", 0.04);
			yc.SetStoredValue("b1", -0.02);
			yc.SetStoredValue("b2", 0.01);
			yc.SetStoredValue("k", 0.5);
			// At month 0 the (1 − e^−kt)/kt term tends to 1, so b2/k cancels and the rate is b0 +
			// b1 = 0.02; every month up to 360 must then give a number.
			Assert.Equal(0.02, yc.GetRate(YieldCurveType.spotCurve, 0, 1), 5);
			foreach (YieldCurveType t in Enum.GetValues(typeof(YieldCurveType)))
			{
				for (int m = 0; m <= 360; m++)
				{
					Assert.False(double.IsNaN(yc.GetRate(t, m, 1)), t + " at month " + m);
				}
			}
		}

		[Fact]
		public void NSInterpPassesThroughItsFirstThreePoints()
		{
			IYieldCurve yc = MakeCurve(new NSInterpYieldCurveFactory(), 3, 0.01, 12, 0.02, 60, 0.03);
			Assert.Equal(0.01, yc.GetRate(YieldCurveType.spotCurve, 3, 1), 9);
			Assert.Equal(0.02, yc.GetRate(YieldCurveType.spotCurve, 12, 1), 9);
			Assert.Equal(0.03, yc.GetRate(YieldCurveType.spotCurve, 60, 1), 9);
		}
	}
}
