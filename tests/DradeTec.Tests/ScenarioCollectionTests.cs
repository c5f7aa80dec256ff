/*
 * Exercises how the scenario collection writes and reads its XML file, both whole in memory and
 * streamed one scenario at a time. Each test runs in its own temporary directory, which Dispose
 * deletes. The helpers build a header with one currency and one Gov curve, and scenarios whose
 * every value follows from a numeric ID, with ID/100 as the rate, so AssertScenario can check any
 * scenario read back from its ID alone. The tests cover header round trips, the offsets index
 * beside the file, initial conditions joined to each scenario, curve factories registered by
 * storage type, and calls refused in the wrong state.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using DradeTec;
using Xunit;

namespace DradeTec.Tests
{
	public class ScenarioCollectionTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets a fresh directory named by
		/// a new GUID and the files of different tests never clash.
		/// </summary>
		readonly string dir = Path.Combine(Path.GetTempPath(), "DradeTec" + Guid.NewGuid().ToString("N"));
		readonly string file;

		public ScenarioCollectionTests()
		{
			Directory.CreateDirectory(dir);
			file = Path.Combine(dir, "c.xml");
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		static ScenarioCollection NewCollection()
		{
			ScenarioCollection sc = new ScenarioCollection();
			sc.Initialize();
			sc.AddCurrency("EUR", "Euro", ExchangeRateQuotationType.indirect);
			sc.AddYieldCurve("Gov", "Government", "LinearInterp", "Rating", "AAA");
			return sc;
		}

		// the collection above with an initial condition: CPI 0.015 in the US in December 2019
		static ScenarioCollection NewCollectionWithInitialConditions()
		{
			ScenarioCollection sc = NewCollection();
			EconEnvironment initial = new EconEnvironment();
			initial.Initialize(12, 2019, "US");
			initial.AddMiscRate("CPI", 0.015);
			sc.AddInitialConditions(initial);
			return sc;
		}

		// a scenario with one US environment in January 2020: flat Gov curve at aRate, an equity return, CPI and EUR at aRate too
		static Scenario MakeScenario(string aID, double aRate)
		{
			Scenario s = new Scenario();
			s.Initialize(aID);
			EconEnvironment e = new EconEnvironment();
			e.Initialize(1, 2020, "US");
			IYieldCurve yc = new LinearInterpYieldCurveFactory().makeInstance();
			yc.SetInterestRate(12, aRate);
			yc.SetInterestRate(24, aRate);
			e.AddCurve("Gov", yc);
			e.AddEquityReturns("Stocks", aRate, 2 * aRate);
			e.AddMiscRate("CPI", aRate);
			s.AddEnvironment(e);
			s.AddExchangeRate(1, 2020, "EUR", 1 + aRate);
			return s;
		}

		// a curve and its factory of the caller's own, through the interfaces only: the rate stored at 12 months everywhere
		class OwnCurve : IYieldCurve, IYieldCurveFactory
		{
			/// <summary>
			/// ListDictionary.Add throws on a repeated key, so each month or name can be set only
			/// once per curve.
			/// </summary>
			readonly System.Collections.Specialized.ListDictionary storedValues = new System.Collections.Specialized.ListDictionary();

			public IYieldCurve makeInstance()
			{
				return new OwnCurve();
			}

			public void SetStoredValue(string id, double value)
			{
				storedValues.Add(id, value);
			}

			public void SetInterestRate(int months, double rate)
			{
				SetStoredValue("#" + months, rate);
			}

			/// <summary>
			/// Ignores the curve type, months and compounding: every rate it answers is the value
			/// stored for 12 months.
			/// </summary>
			public double GetRate(YieldCurveType whichCurve, int months, int compounding)
			{
				return (double)storedValues["#12"];
			}

			public string StorageType { get; set; }

			public System.Collections.IDictionary StoredValues
			{
				get { return storedValues; }
			}

			public void ReleaseMemory()
			{
			}
		}

		/// <summary>
		/// IDs must be integer strings, since each becomes the rate ID/100 ("2" gives 0.02); with
		/// no IDs it writes a collection that holds no scenarios.
		/// </summary>
		ScenarioCollection WriteInMemory(params string[] ids)
		{
			ScenarioCollection sc = NewCollection();
			sc.InMemory = true;
			foreach (string id in ids)
			{
				sc.AddScenario(MakeScenario(id, Convert.ToInt32(id) / 100.0));
			}
			Assert.True(sc.WriteXml(file));
			return sc;
		}

		static void AssertScenario(IScenario s, string aID)
		{
			// Recomputes the values MakeScenario stored for this ID: for "2", Gov at 60 months is
			// (1.01)² − 1 = 0.0201, growth 0.04, CPI 0.02 and EUR 1.02.
			double rate = Convert.ToInt32(aID) / 100.0;
			IEconEnvironment e = s.GetEnvironment(1, 2020, "US");
			Assert.Equal(aID, s.ID);
			Assert.Equal(Math.Pow(1 + rate / 2, 2) - 1, e.GetIntRate("Gov", YieldCurveType.bondCurve, 60, 1), 12);
			Assert.Equal(2 * rate, e.GetEquityGrowthReturn("Stocks"));
			Assert.Equal(rate, e.GetMiscRate("CPI"));
			Assert.Equal(1 + rate, s.GetExchangeRate(1, 2020, "EUR"));
		}

		[Fact]
		public void HeaderAndCataloguesReadBackAsWritten()
		{
			ScenarioCollection sc = NewCollection();
			sc.Generator = "ESG";
			sc.GeneratorSeed = "7";
			sc.CreatorName = "Ann";
			sc.Comments = "test";
			sc.StartDate = 20200115;
			sc.MonthsPerPeriod = 12;
			sc.Countries.Add("US", "United States");
			sc.EquityTypes.Add("Stocks", "Large caps");
			sc.MiscRates.Add("CPI", "Inflation");
			sc.InMemory = true;
			sc.AddScenario(MakeScenario("1", 0.01));
			Assert.True(sc.WriteXml(file));

			ScenarioCollection read = new ScenarioCollection();
			Assert.True(read.ReadXml(file));
			Assert.Equal("ESG", read.Generator);
			Assert.Equal("7", read.GeneratorSeed);
			Assert.Equal("Ann", read.CreatorName);
			Assert.Equal("test", read.Comments);
			Assert.Equal(20200115, read.StartDate);
			Assert.Equal(12, read.MonthsPerPeriod);
			Assert.Equal("Euro", read.GetCurrencyName("EUR"));
			Assert.Equal(ExchangeRateQuotationType.indirect, read.GetCurrencyQuotation("EUR"));
			IYieldCurveDescriptor ycd = read.GetYieldCurveDescriptor("Gov");
			Assert.Equal("Government", ycd.Name);
			Assert.Equal("LinearInterp", ycd.StorageType);
			Assert.Equal("AAA", ycd.QualityLevel);
			// Countries, equity types and misc rates, filled only through their dictionaries, also
			// come back.
			Assert.Equal("United States", read.Countries["US"]);
			Assert.Equal("Large caps", read.EquityTypes["Stocks"]);
			Assert.Equal("Inflation", read.MiscRates["CPI"]);
		}

		[Fact]
		public void StartDateAndItsPartsAgree()
		{
			ScenarioCollection sc = NewCollection();
			// 20210315 splits as yyyymmdd into year 2021, month 3 and day 15; setting the month
			// alone rebuilds the date as 20210415.
			sc.StartDate = 20210315;
			Assert.Equal(2021, sc.StartYear);
			Assert.Equal(3, sc.StartMonth);
			Assert.Equal(15, sc.StartDay);
			sc.StartMonth = 4;
			Assert.Equal(20210415, sc.StartDate);
		}

		[Fact]
		public void WhatTheHeaderDoesNotNameIsNotFound()
		{
			ScenarioCollection sc = NewCollection();
			Assert.Null(sc.GetCurrencyName("JPY"));
			// An unknown currency answers the enum value none as its quotation, where its name is
			// null.
			Assert.Equal(ExchangeRateQuotationType.none, sc.GetCurrencyQuotation("JPY"));
			Assert.Null(sc.GetYieldCurveDescriptor("Corp"));
		}

		[Fact]
		public void CurveFactoryAddedByStorageTypeMakesTheCurvesRead()
		{
			ScenarioCollection sc = NewCollection();
			// The storage types "Fitted" and "Own" are the keys that the reading collections below
			// register their factories under.
			sc.AddYieldCurve("Fit", "Fitted", "Fitted", "", "");
			Scenario s = MakeScenario("1", 0.01);
			IYieldCurve yc = new NSInterpYieldCurveFactory().makeInstance();
			yc.SetInterestRate(24, 0.05);
			s.GetEnvironment(1, 2020, "US").AddCurve("Fit", yc);
			sc.AddYieldCurve("Own", "Own", "Own", "", "");
			IYieldCurve own = new OwnCurve();
			own.SetInterestRate(12, 0.07);
			s.GetEnvironment(1, 2020, "US").AddCurve("Own", own);
			sc.InMemory = true;
			sc.AddScenario(s);
			Assert.True(sc.WriteXml(file));

			// registered before a whole read
			ScenarioCollection whole = new ScenarioCollection();
			whole.Initialize();
			// For a whole read the factories are registered before ReadXml; the streamed read
			// below registers them after opening but before its first GetScenario.
			whole.AddYieldCurveFactory("Fitted", new NSInterpYieldCurveFactory());
			whole.AddYieldCurveFactory("Own", new OwnCurve());
			Assert.True(whole.ReadXml(file));
			IScenario wholeScenario = whole.GetScenario("1");
			IEconEnvironment e = wholeScenario.GetEnvironment(1, 2020, "US");
			// The Own curve comes back as an OwnCurve made by the registered factory, and its spot
			// rate at 60 months is the 12-month value 0.07, as OwnCurve.GetRate answers.
			Assert.IsType<OwnCurve>(e.GetCurve("Own"));
			Assert.Equal(0.07, e.GetIntRate("Own", YieldCurveType.spotCurve, 60, 1));
			wholeScenario.ReleaseCurveMemory();

			ScenarioCollection read = new ScenarioCollection();
			Assert.True(read.OpenReadXml(file));
			read.AddYieldCurveFactory("Fitted", new NSInterpYieldCurveFactory());
			read.AddYieldCurveFactory("Own", new OwnCurve());
			// The curve is fetched before CloseReadXml and is still asked for rates after it.
			IYieldCurve back = read.GetScenario("1").GetEnvironment(1, 2020, "US").GetCurve("Fit");
			read.CloseReadXml();
			// The storage type reads "NSInterp", the curve's own, not the header's "Fitted"; with
			// its single point at 24 months the curve is flat, so 100 months gives 0.05.
			Assert.Equal("NSInterp", back.StorageType);
			Assert.Equal(0.05, back.GetRate(YieldCurveType.spotCurve, 100, 1), 12);
		}

		[Fact]
		public void WriteXmlWritesTheFileAndAnIndexOfItsScenarios()
		{
			WriteInMemory("1", "2");
			byte[] bytes = File.ReadAllBytes(file);
			XmlDocument index = new XmlDocument();
			// The index lies beside c.xml as c.offsets.xml, with one child element per scenario.
			index.Load(Path.Combine(dir, "c.offsets.xml"));
			XmlNodeList entries = index.DocumentElement.ChildNodes;
			Assert.Equal(2, entries.Count);
			foreach (XmlElement entry in entries)
			{
				// Offsets count bytes of the UTF-8 file, so the 100 bytes from each offset, after
				// leading whitespace, must open that scenario's element with its ID.
				string text = System.Text.Encoding.UTF8.GetString(bytes, Convert.ToInt32(entry.GetAttribute("Offset")), 100).TrimStart();
				Assert.StartsWith("<Scenario ID=\"" + entry.GetAttribute("ID") + "\"", text);
			}
		}

		[Fact]
		public void ReadXmlReadsEveryScenarioIntoMemory()
		{
			WriteInMemory("1", "2");
			ScenarioCollection read = new ScenarioCollection();
			Assert.True(read.ReadXml(file));
			Assert.True(read.InMemory);
			Assert.Equal(2, read.NumScenarios);
			// The IDs are sorted before they are compared, so the order ScenarioIDs returns is not
			// part of the check.
			Assert.Equal(new[] { "1", "2" }, read.ScenarioIDs.Cast<string>().OrderBy(id => id));
			AssertScenario(read.GetScenario("2"), "2");

			// The same file is rewritten with no scenarios and read into the same collection,
			// which then holds zero, so ReadXml drops what an earlier read loaded.
			WriteInMemory();
			Assert.True(read.ReadXml(file));
			Assert.Equal(0, read.NumScenarios);
		}

		[Fact]
		public void StreamedWritingWritesEachScenarioAsItIsAdded()
		{
			ScenarioCollection sc = NewCollection();
			// With InMemory left unset, each AddScenario goes to the open file and CloseWriteXml
			// finishes it; a whole read then finds both scenarios.
			Assert.True(sc.OpenWriteXml(file));
			sc.AddScenario(MakeScenario("1", 0.01));
			sc.AddScenario(MakeScenario("2", 0.02));
			sc.CloseWriteXml();

			ScenarioCollection read = new ScenarioCollection();
			Assert.True(read.ReadXml(file));
			Assert.Equal(2, read.NumScenarios);
			AssertScenario(read.GetScenario("1"), "1");
			AssertScenario(read.GetScenario("2"), "2");
		}

		[Fact]
		public void StreamedReadingFetchesScenariosInAnyOrder()
		{
			WriteInMemory("1", "2", "3");
			ScenarioCollection read = new ScenarioCollection();
			Assert.True(read.OpenReadXml(file));
			// An open streamed read leaves InMemory false yet already knows the count before any
			// scenario is fetched.
			Assert.False(read.InMemory);
			Assert.Equal(3, read.NumScenarios);
			// Fetching 3, then 1, then 3 again checks that scenarios are read out of file order
			// and more than once.
			AssertScenario(read.GetScenario("3"), "3");
			AssertScenario(read.GetScenario("1"), "1");
			AssertScenario(read.GetScenario("3"), "3");
			read.CloseReadXml();
		}

		[Fact]
		public void InitialConditionsAreAddedToEveryScenarioRead()
		{
			// Two initial conditions, December and June 2019, both US; each scenario read by
			// streaming must answer them besides its own January 2020 environment.
			ScenarioCollection sc = NewCollectionWithInitialConditions();
			EconEnvironment earlier = new EconEnvironment();
			earlier.Initialize(6, 2019, "US");
			earlier.AddMiscRate("CPI", 0.01);
			sc.AddInitialConditions(earlier);
			sc.InMemory = true;
			sc.AddScenario(MakeScenario("1", 0.01));
			sc.AddScenario(MakeScenario("2", 0.02));
			Assert.True(sc.WriteXml(file));

			ScenarioCollection read = new ScenarioCollection();
			Assert.True(read.OpenReadXml(file));
			foreach (string id in new[] { "1", "2" })
			{
				IScenario s = read.GetScenario(id);
				Assert.Equal(0.015, s.GetEnvironment(12, 2019, "US").GetMiscRate("CPI"));
				Assert.Equal(0.01, s.GetEnvironment(6, 2019, "US").GetMiscRate("CPI"));
				AssertScenario(s, id);
			}
			read.CloseReadXml();
		}

		[Fact]
		public void MistakesAreRefused()
		{
			ScenarioCollection sc = WriteInMemory("1");
			// Writing to c.txt returns false, and an ID not in the collection gives null.
			Assert.False(sc.WriteXml(Path.Combine(dir, "c.txt")));
			Assert.Null(sc.GetScenario("9"));

			ScenarioCollection read = new ScenarioCollection();
			Assert.False(read.OpenReadXml(Path.Combine(dir, "c.txt")));
			// a file cut short in its header is refused, and the next open goes ahead
			File.WriteAllText(Path.Combine(dir, "cut.xml"), File.ReadAllText(file).Substring(0, 200));
			// The index is copied so that the cut file has offsets beside it and only its content
			// differs from a good pair.
			File.Copy(Path.Combine(dir, "c.offsets.xml"), Path.Combine(dir, "cut.offsets.xml"));
			Assert.False(read.OpenReadXml(Path.Combine(dir, "cut.xml")));
			Assert.True(read.OpenReadXml(file));
			// While a read is open, a second OpenReadXml or an OpenWriteXml is refused, and an
			// unknown ID still gives null.
			Assert.False(read.OpenReadXml(file));
			Assert.False(read.OpenWriteXml(Path.Combine(dir, "d.xml")));
			Assert.Null(read.GetScenario("9"));
			read.CloseReadXml();

			ScenarioCollection write = NewCollection();
			Assert.True(write.OpenWriteXml(Path.Combine(dir, "d.xml")));
			// While writing, a second OpenWriteXml or an OpenReadXml is refused in turn.
			Assert.False(write.OpenWriteXml(Path.Combine(dir, "e.xml")));
			Assert.False(write.OpenReadXml(file));
			write.CloseWriteXml();
		}

		[Fact]
		public void GetScenarioAnswersEveryTimeWithTheInitialConditions()
		{
			ScenarioCollection sc = NewCollectionWithInitialConditions();
			sc.InMemory = true;
			sc.AddScenario(MakeScenario("1", 0.01));
			Assert.NotNull(sc.GetScenario("1"));
			// A second GetScenario on the in-memory collection still answers the December 2019 CPI
			// of 0.015 from the initial conditions.
			Assert.Equal(0.015, sc.GetScenario("1").GetEnvironment(12, 2019, "US").GetMiscRate("CPI"));
			Assert.True(sc.WriteXml(file));

			ScenarioCollection read = new ScenarioCollection();
			Assert.True(read.OpenReadXml(file));
			AssertScenario(read.GetScenario("1"), "1");
			read.CloseReadXml();
		}

		[Fact]
		public void ReadXmlKeepsWeightRiskPatternAndLevel()
		{
			ScenarioCollection sc = NewCollection();
			Scenario s = MakeScenario("1", 0.01);
			s.Weight = 0.25;
			s.Risk = "R1";
			s.Pattern = "Up";
			s.Level = 2;
			// Weight and Risk are left unset here; only Pattern and Level are checked for this
			// scenario.
			Scenario patternOnly = MakeScenario("2", 0.02);
			patternOnly.Pattern = "Down";
			patternOnly.Level = 3;
			sc.InMemory = true;
			sc.AddScenario(s);
			sc.AddScenario(patternOnly);
			Assert.True(sc.WriteXml(file));

			ScenarioCollection read = new ScenarioCollection();
			Assert.True(read.ReadXml(file));
			IScenario back = read.GetScenario("1");
			Assert.Equal(0.25, back.Weight);
			Assert.Equal("R1", back.Risk);
			Assert.Equal("Up", back.Pattern);
			Assert.Equal(2.0, back.Level);
			Assert.Equal("Down", read.GetScenario("2").Pattern);
			Assert.Equal(3.0, read.GetScenario("2").Level);
		}

		[Fact]
		public void NelsonSiegelAndEmptyCurvesReadBackWithTheirRates()
		{
			ScenarioCollection sc = NewCollection();
			sc.AddYieldCurve("None", "No values", "Empty", "", "");
			sc.AddYieldCurve("NS", "Parametric", "Nelson-Siegel", "", "");
			Scenario s = MakeScenario("1", 0.01);
			// One curve holds no values; the Nelson-Siegel curve is set by its parameters b0, b1,
			// b2 and k rather than by points.
			s.GetEnvironment(1, 2020, "US").AddCurve("None", new EmptyYieldCurveFactory().makeInstance());
			IYieldCurve yc = new NelsonSiegelYieldCurveFactory().makeInstance();
			yc.SetStoredValue("b0", 0.04);
			yc.SetStoredValue("b1", -0.02);
			yc.SetStoredValue("b2", 0.005);
			yc.SetStoredValue("k", 0.5);
			s.GetEnvironment(1, 2020, "US").AddCurve("NS", yc);
			sc.InMemory = true;
			sc.AddScenario(s);
			Assert.True(sc.WriteXml(file));

			ScenarioCollection read = new ScenarioCollection();
			Assert.True(read.ReadXml(file));
			IEconEnvironment e = read.GetScenario("1").GetEnvironment(1, 2020, "US");
			// The curve read back must give the same 10-year spot rate as the curve written, and
			// the empty curve keeps its storage type.
			Assert.Equal(yc.GetRate(YieldCurveType.spotCurve, 120, 1), e.GetIntRate("NS", YieldCurveType.spotCurve, 120, 1), 12);
			Assert.Equal("Empty", e.GetCurve("None").StorageType);
		}
	}
}
