/*
 * Checks the economic data types through their public members. An environment built for one month
 * and country answers the rates of its curves, its equity returns and its misc rates by name, and
 * zero or null for any name it lacks. A scenario holds several environments and exchange rates,
 * and for a date it answers with the latest entry of that country or currency at or before that
 * date. Releasing curve memory leaves the rates a curve answers unchanged.
 */
using DradeTec;
using Xunit;

namespace DradeTec.Tests
{
	public class EconomicDataTests
	{
		/// <summary>
		/// Builds a flat Gov curve at aRate from two points, equity income 0.02 and growth 0.05,
		/// and CPI at half the rate, so 0.04 gives CPI 0.02.
		/// </summary>
		static EconEnvironment MakeEnvironment(int aMonth, int aYear, string aCountry, double aRate)
		{
			EconEnvironment e = new EconEnvironment();
			e.Initialize(aMonth, aYear, aCountry);
			IYieldCurve yc = new LinearInterpYieldCurveFactory().makeInstance();
			yc.SetInterestRate(12, aRate);
			yc.SetInterestRate(24, aRate);
			e.AddCurve("Gov", yc);
			e.AddEquityReturns("Stocks", 0.02, 0.05);
			e.AddMiscRate("CPI", aRate / 2);
			return e;
		}

		[Fact]
		public void EconEnvironmentAnswersItsCurvesReturnsAndRates()
		{
			EconEnvironment e = MakeEnvironment(3, 2020, "US", 0.04);
			Assert.Equal(20200301, e.Date);
			// A flat semi-annual 0.04 reads back as the annual effective (1 + 0.04/2)² − 1 =
			// 0.0404, even at 60 months, past the last point at 24.
			Assert.Equal(0.0404, e.GetIntRate("Gov", YieldCurveType.bondCurve, 60, 1), 12);
			Assert.Equal(0.02, e.GetEquityIncomeReturn("Stocks"));
			Assert.Equal(0.05, e.GetEquityGrowthReturn("Stocks"));
			Assert.Equal(0.02, e.GetMiscRate("CPI"));
		}

		[Fact]
		public void EconEnvironmentAnswersZeroForWhatIsMissing()
		{
			EconEnvironment e = MakeEnvironment(3, 2020, "US", 0.04);
			Assert.Null(e.GetCurve("Corp"));
			Assert.Equal(0.0, e.GetIntRate("Corp", YieldCurveType.spotCurve, 60, 1));
			Assert.Equal(0.0, e.GetEquityIncomeReturn("Bonds"));
			Assert.Equal(0.0, e.GetEquityGrowthReturn("Bonds"));
			Assert.Equal(0.0, e.GetMiscRate("GDP"));
		}

		[Fact]
		public void ScenarioFindsEnvironmentsAndExchangeRatesByDate()
		{
			Scenario s = new Scenario();
			s.Initialize("1");
			s.AddEnvironment(MakeEnvironment(1, 2020, "US", 0.04));
			s.AddEnvironment(MakeEnvironment(1, 2021, "US", 0.06));
			s.AddExchangeRate(1, 2020, "EUR", 1.1);
			s.AddExchangeRate(1, 2021, "EUR", 1.2);
			// The 2021 environment's 0.06 gives (1.03)² − 1 = 0.0609 at 12 months, which shows the
			// lookup chose 2021 rather than 2020.
			Assert.Equal(0.0609, s.GetEnvironment(1, 2021, "US").GetIntRate("Gov", YieldCurveType.bondCurve, 12, 1), 12);
			Assert.Equal(1.2, s.GetExchangeRate(1, 2021, "EUR"));
		}

		[Fact]
		public void ScenarioFallsBackToTheLatestEarlierDateOfTheSameCountry()
		{
			Scenario s = new Scenario();
			s.Initialize("1");
			s.AddEnvironment(MakeEnvironment(1, 2020, "US", 0.04));
			s.AddEnvironment(MakeEnvironment(6, 2020, "US", 0.05));
			s.AddEnvironment(MakeEnvironment(9, 2020, "UK", 0.07));
			s.AddExchangeRate(1, 2020, "EUR", 1.1);
			s.AddExchangeRate(6, 2020, "EUR", 1.2);
			s.AddExchangeRate(9, 2020, "GBP", 1.4);
			// The four-argument lookup in December 2020 falls back to June, the latest US
			// environment before it.
			Assert.Equal(20200601, s.GetEnvironment(15, 12, 2020, "US").Date);
			Assert.Equal("US", s.GetEnvironment(3, 2020, "US").Country);
			Assert.Equal(20200101, s.GetEnvironment(3, 2020, "US").Date);
			Assert.Null(s.GetEnvironment(12, 2019, "US"));
			// The only UK environment is September 2020, so June 2020 finds nothing for the UK,
			// even though a US environment exists then.
			Assert.Null(s.GetEnvironment(6, 2020, "UK"));
			Assert.Equal(1.2, s.GetExchangeRate(12, 2020, "EUR"));
			Assert.Equal(1.1, s.GetExchangeRate(3, 2020, "EUR"));
			Assert.Equal(0.0, s.GetExchangeRate(12, 2019, "EUR"));
			Assert.Equal(0.0, s.GetExchangeRate(6, 2020, "GBP"));
		}

		[Fact]
		public void ReleasedCurvesRecomputeOnUse()
		{
			Scenario s = new Scenario();
			s.Initialize("1");
			s.AddEnvironment(MakeEnvironment(1, 2020, "US", 0.04));
			IEconEnvironment e = s.GetEnvironment(1, 2020, "US");
			double before = e.GetIntRate("Gov", YieldCurveType.fwdCurve, 60, 1);
			// The forward rate is asked again after the release and must equal the one computed
			// before it.
			s.ReleaseCurveMemory();
			Assert.Equal(before, e.GetIntRate("Gov", YieldCurveType.fwdCurve, 60, 1));
		}
	}
}
