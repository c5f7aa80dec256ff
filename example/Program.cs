/*
 * Builds a two-scenario collection with one currency, one country, one yield curve and initial
 * conditions, writes it to XML, then reopens the file and prints rates and an exchange rate for
 * each scenario in June 2021. Reading follows the order OpenReadXml, then GetScenario for each ID,
 * then CloseReadXml.
 */
using System;
using DradeTec;

namespace Example
{
	/// <summary>
	/// Writes a small scenario collection to an XML file, then reads it back one scenario at a time.
	/// </summary>
	public class Program
	{
		/// <summary>
		/// Writes to the path given as the first argument (demo.xml when none), then reads it back.
		/// </summary>
		public static void Main(string[] args)
		{
			// Any arguments after the first are ignored.
			string pathName = args.Length > 0 ? args[0] : "demo.xml";

			ScenarioCollection sc = new ScenarioCollection();
			sc.Initialize();
			sc.Generator = "Example";
			sc.GeneratorSeed = "42";
			sc.StartDate = 20200101;
			sc.MonthsPerPeriod = 12;
			sc.AddCurrency("EUR", "Euro", ExchangeRateQuotationType.direct);
			sc.Countries.Add("US", "United States");
			sc.AddYieldCurve("Gov", "US Government", "LinearInterp", "Rating", "AAA");

			EconEnvironment initial = new EconEnvironment();
			initial.Initialize(12, 2019, "US");
			initial.AddMiscRate("CPI", 0.02);
			sc.AddInitialConditions(initial);

			sc.InMemory = true;
			for (int n = 1; n <= 2; n++)
			{
				Scenario s = new Scenario();
				s.Initialize(n.ToString());
				s.Weight = 0.5;
				s.Risk = "Base";
				for (int year = 2020; year <= 2021; year++)
				{
					EconEnvironment e = new EconEnvironment();
					e.Initialize(1, year, "US");
					IYieldCurve yc = new LinearInterpYieldCurveFactory().makeInstance();
					yc.SetInterestRate(12, 0.01 * n);
					// The 120-month rate grows with both scenario and year, so scenario 2 in 2021
					// gets 0.02*2 + 0.001*1 = 0.041.
					yc.SetInterestRate(120, 0.02 * n + 0.001 * (year - 2020));
					e.AddCurve("Gov", yc);
					e.AddEquityReturns("Stocks", 0.02, 0.05 * n);
					e.AddMiscRate("CPI", 0.02 + 0.005 * n);
					s.AddEnvironment(e);
					// The EUR rate depends only on the scenario: 1.15 for scenario 1 and 1.2 for
					// scenario 2.
					s.AddExchangeRate(1, year, "EUR", 1.1 + 0.05 * n);
				}
				sc.AddScenario(s);
			}
			// When the write fails, the program returns before any reading is attempted.
			if (!sc.WriteXml(pathName))
			{
				Console.WriteLine("Could not write " + pathName);
				return;
			}

			ScenarioCollection read = new ScenarioCollection();
			if (!read.OpenReadXml(pathName))
			{
				Console.WriteLine("Could not open " + pathName);
				return;
			}
			foreach (string id in read.ScenarioIDs)
			{
				IScenario s = read.GetScenario(id);
				// Only January environments were added for 2020 and 2021, so month 6 is not a
				// stored date.
				IEconEnvironment e = s.GetEnvironment(6, 2021, "US");
				Console.WriteLine("Scenario " + s.ID + ": weight " + s.Weight
					+ ", bond 60m " + e.GetIntRate("Gov", YieldCurveType.bondCurve, 60, 1).ToString("F5")
					+ ", spot 60m " + e.GetIntRate("Gov", YieldCurveType.spotCurve, 60, 1).ToString("F5")
					+ ", forward 60m " + e.GetIntRate("Gov", YieldCurveType.fwdCurve, 60, 1).ToString("F5")
					+ ", EUR " + s.GetExchangeRate(6, 2021, "EUR"));
			}
			// This is reached only after OpenReadXml succeeded.
			read.CloseReadXml();
		}
	}
}
