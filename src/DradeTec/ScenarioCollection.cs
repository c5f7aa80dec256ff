using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Xml;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DradeTec
{
	/// <summary>
	/// Contains methods needed for scenario generation
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	public class ScenarioCollection : IScenarioCollection
	{
		/// <summary>
		/// Scenarios live either in the scenarios dictionary (InMemory) or in an open XML file. In
		/// the file they are found through fileIndex offsets and read one at a time by GetScenario.
		/// </summary>
		protected string generator;
		protected string generatorSeed;
		protected string creatorName;
		protected string creationDate;
		protected int startDay;
		protected int startMonth;
		protected int startYear;
		protected int startDate;
		protected int monthsPerPeriod;
		
		protected int numScenarios;

		protected string baseCurrency;
		private ExchangeRateQuotationType exchangeRateQuotationMethod;
		protected string comments;
		
		protected bool inMemory;
		protected ListDictionary curves; // Dic with object of Type YieldCurve, key is string
		protected ListDictionary currencies; // Dic with object of Type CurrencyNameQuotation, key is string
		protected ListDictionary equityTypes; // Dic with object of Type string, key is string
		protected ListDictionary countries; // Dic with object of Type string, key is string
		protected ListDictionary miscRates; // Dic with object of Type string, key is string
		
		protected FileStream fs;
		protected XmlTextWriter writer;
		protected XmlTextReader reader;
		protected FileIndex fileIndex;
		
		private ListDictionary scenarios; // Dic with object of Type Scenario, key is ID
		private ListDictionary initialConditions;
		private ListDictionary curveFactories;

		public ScenarioCollection()
		{
			
		}
		/// <summary>
		/// Closing an open writer here also ends the document and writes the offsets file.
		/// </summary>
		~ScenarioCollection()
		{
			try
			{
				if (reader != null)
				{
					this.CloseReadXml();
				}
				if (writer != null)
				{
					this.CloseWriteXml();
				}
			}
			catch (System.Exception)
			{
				// the file stream may have been finalized first
			}
		}
		/// <summary>
		/// Call before use and before any Open call; it empties every list and the index.
		/// curveFactories survives, so factories added with AddYieldCurveFactory stay registered
		/// when OpenReadXml re-initializes.
		/// </summary>
		public void Initialize()
		{
			DateTime now = DateTime.Now;
			this.Generator = "";
			this.GeneratorSeed = "";
			this.CreatorName = "";
			// The "F" pattern follows the current culture; the value is kept only as text.
			this.CreationDate = now.ToString("F");
			this.Comments = "";
			this.StartMonth = 0;
			this.StartYear = 0;
			this.StartDay = 0;
			// StartDate splits back into the three parts, so setting it to zero clears them all.
			this.StartDate = 0;
			this.MonthsPerPeriod = 0;
			this.scenarios = new ListDictionary();
			this.numScenarios = 0;	
			this.initialConditions = new ListDictionary();
			this.fileIndex = new FileIndex();
				
			inMemory = false;		
			curves = new ListDictionary();
			currencies = new ListDictionary();
			equityTypes = new ListDictionary();
			miscRates = new ListDictionary();
			countries = new ListDictionary();
			baseCurrency = "USD";
			this.exchangeRateQuotationMethod = ExchangeRateQuotationType.direct;
			reader = null;
			writer = null;
			if (this.curveFactories == null)
			{
				this.curveFactories = new ListDictionary();
				this.curveFactories.Add("BondData", new BondDataYieldCurveFactory());
				this.curveFactories.Add("LinearInterp", new LinearInterpYieldCurveFactory());
				this.curveFactories.Add("CubicInterp", new CubicInterpYieldCurveFactory());
				this.curveFactories.Add("NSInterp", new NSInterpYieldCurveFactory());
				this.curveFactories.Add("Nelson-Siegel", new NelsonSiegelYieldCurveFactory());
				this.curveFactories.Add("Empty", new EmptyYieldCurveFactory());
			}
		}
		
		#region IScenarioCollection Members

		/// <summary>
		/// Name of the ESG that gererated this group of scenarios
		/// </summary>
		public string Generator
		{
			get
			{
				return this.generator;
			}
			set
			{
				this.generator = value;
			}
		}

		/// <summary>
		/// Ramdon number seed that ESG used
		/// </summary>
		public string GeneratorSeed
		{
			get
			{
				return this.generatorSeed;
			}
			set
			{
				this.generatorSeed = value;
			}
		}

		/// <summary>
		/// Name of the user that invoked the ESG
		/// </summary>
		public string CreatorName
		{
			get
			{
				return this.creatorName;
			}
			set
			{
				this.creatorName = value;
			}
		}
		public string CreationDate
		{
			get
			{
				return this.creationDate;
			}
			set
			{
				this.creationDate = value;
			}
		}

		/// <summary>
		/// Day in month when scenarios start (e.g. 31); 0 if unset
		/// </summary>
		public int StartDay
		{
			get
			{
				return this.startDay;
			}
			set
			{
				startDay = value;
				// Each part setter rebuilds startDate, e.g. year 1, month 2, day 3 give 10203.
				startDate = 10000 * startYear + 100 * startMonth + startDay;
			}
		}

		/// <summary>
		/// When use of months as dates is used, the month when scenario start, 1 to 12; 0 if unset
		/// </summary>
		public int StartMonth
		{
			get
			{
				return this.startMonth;
			}
			set
			{
				startMonth = value;
				startDate = 10000 * startYear + 100 * startMonth + startDay;
			}
		}

		/// <summary>
		/// When use of years as dates is used, the year when scenario start; 0 if unset
		/// </summary>
		public int StartYear
		{
			get
			{
				return this.startYear;
			}
			set
			{
				startYear = value;
				startDate = 10000 * startYear + 100 * startMonth + startDay;
			}
		}
		/// <summary>
		/// The start date of the scenarios yyyymmdd as an integer; zero if unset
		/// </summary>
		public int StartDate
		{
			get
			{
				return this.startDate;
			}
			set
			{
				startDate = value;
				int monthDay;
				// Splits yyyymmdd back into parts: 10203 gives year 1, month 2, day 3.
				startYear = Math.DivRem(startDate, 10000, out monthDay);
				startMonth = Math.DivRem(monthDay, 100, out startDay);
			}
		}
		public int MonthsPerPeriod
		{
			get
			{
				return this.monthsPerPeriod;
			}
			set
			{
				monthsPerPeriod = value;
			}
		}
		/// <summary>
		/// Base currency of country from which aspect of scenario are gathered (e.g. "USD" for US)
		/// </summary>
		public string BaseCurrency
		{
			get
			{
				return this.baseCurrency;
			}
			set
			{
				this.baseCurrency = value;
			}
		}
		/// <summary>
		/// Quotaton method used for all currencies
		/// </summary>
		public ExchangeRateQuotationType ExhangeRateQuotationMethod
		{
			get
			{
				return exchangeRateQuotationMethod;
			}
			set
			{
				exchangeRateQuotationMethod = value;
			}
		}

		/// <summary>
		/// The number of scenarios in the collection
		/// </summary>
		public int NumScenarios
		{
			get
			{
				// In file mode the count comes from the offsets index, not from scenarios read.
				if (inMemory)
				{
					numScenarios = scenarios.Count;
				}
				else
				{
					numScenarios = fileIndex.IDs().Count;
				}
				return numScenarios;
			}
		}
		/// <summary>
		/// Commentary related to the creation of the scenarios
		/// </summary>
		public string Comments
		{
			get
			{
				return this.comments;
			}
			set
			{
				comments = value;
			}
		}

		/// <summary>
		/// True if a dictionary object will be used to store the scenarios, otherwise if a file stream will be used.
		/// </summary>
		public bool InMemory
		{
			get
			{
				return this.inMemory;
			}
			set
			{
				this.inMemory = value;
			}
		}

		/// <summary>
		/// Yield curves in ScenarioCollection and available to be used in generating scenarios and for creating scenario
		/// </summary>
		public IDictionary Curves
		{
			get
			{
				return this.curves;
			}
		}
		/// <summary>
		/// List of currencies in ScenarioCollection
		/// </summary>
		public IDictionary Currencies
		{
			get
			{
				return this.currencies;
			}
		}

		/// <summary>
		/// List of equity types in ScenarioCollection
		/// </summary>
		public IDictionary EquityTypes
		{
			get
			{
				return this.equityTypes;
			}
		}

		/// <summary>
		/// List of countries in ScenarioCollection
		/// </summary>
		public IDictionary Countries
		{
			get
			{
				return this.countries;
			}
		}

		/// <summary>
		/// List of miscellaneous keys and associated description that scenario generator used
		/// </summary>
		public IDictionary MiscRates
		{
			get
			{
				return this.miscRates;
			}
		}

		/// <summary>
		/// Returns the scenario's IDs (read only)
		/// </summary>
		public ICollection ScenarioIDs
		{
			get
			{
				if (this.inMemory)
				{
					return this.scenarios.Keys;
				}
				else
				{
					return this.fileIndex.IDs();
				}
			}
		}
		/// <summary>
		/// Adds a currency to the scenario collection
		/// </summary>
		public void AddCurrency(string aID, string aName, ExchangeRateQuotationType aMethod)
		{
			CurrencyNameQuotation cnq = new CurrencyNameQuotation(aName, aMethod);
			// A duplicate ID throws.
			this.Currencies.Add(aID, cnq);
		}

		/// <summary>
		/// Return currency description from id
		/// </summary>
		/// <param name="aID">Unique identifier of currency</param>
		/// <returns></returns>
		public string GetCurrencyName(string aID)
		{
			// The ListDictionary indexer returns null for a missing key, so an unknown ID gives
			// null.
			CurrencyNameQuotation  cnq = (CurrencyNameQuotation)this.Currencies[aID];
			
			if (cnq != null)
			{
				return cnq.Name;
			}
			else
			{
				return null;
			}
		}
		/// <summary>
		/// Return quotation method used for a currency
		/// </summary>
		/// <param name="aID">Unique identifier of a currency</param>
		/// <returns></returns>
		public ExchangeRateQuotationType GetCurrencyQuotation(string aID)
		{
			CurrencyNameQuotation  cnq = (CurrencyNameQuotation)this.Currencies[aID];
			
			if (cnq != null)
			{
				return cnq.Quotation;
			}
			else
			{
				return ExchangeRateQuotationType.none;
			}
		}

		/// <summary>
		/// Adds a scenario to the scenario collection if the scenario collection is in memory, otherwise writes it if the write file has been opened.
		/// </summary>
		/// <param name="s">Scenario to add</param>
		public void AddScenario(IScenario s)
		{
			if (this.inMemory)
			{
				scenarios.Add(s.ID, s);
			}
			else
			{
				// In file mode a scenario is written straight to the open file and not kept. With
				// no writer open it is silently dropped.
				if (writer == null)
				{
					return;
				}
				WriteXmlScenario(s); 
			}
		}

		public void AddInitialConditions(IEconEnvironment e)
		{
			DateCountry dc = new DateCountry();
			dc.Country = e.Country;
			dc.DateNum = e.Date;
			// Initial conditions are added to every scenario GetScenario returns. A repeated date
			// and country throws here.
			this.initialConditions.Add(dc, e);
		}
		/// <summary>
		/// Gets a scenario in the collection given its unique identifier
		/// </summary>
		/// <param name="aID"></param>
		/// <returns>Null if the scenario can not be found or read, otherwise the scenario</returns>
		public IScenario GetScenario(string aID)
		{
			try
			{
				Scenario s;
				if (this.InMemory)
				{
					if (scenarios.Contains(aID))
					{
						s = (Scenario)scenarios[aID];
					}
					else
					{
						s = null;
					}
				}
				else
				{
					// Offset 0 is FileIndex's answer for an unknown ID.
					s = null;
					long offset = fileIndex.GetOffset(aID);
					if (offset > 0)
					{
						s = new Scenario();
						if (!ReadXmlScenarioAtOffset(offset, s))
						{
							return null;
						}
					}
				}
				if (s != null)
				{
					// In memory mode this changes the stored scenario itself. AddEnvironment
					// replaces by date and country, so repeated calls do not pile up.
					System.Collections.IDictionaryEnumerator ide = this.initialConditions.GetEnumerator();
					while (ide.MoveNext())
					{
						s.AddEnvironment((EconEnvironment)ide.Value);
					}
				}
				return s;
			}
			catch (System.Exception)
			{
				// Any failure while reading is reported as a missing scenario.
				return null;
			}
		}
		/// <summary>
		/// Call to add a yield curve which will be used by a scenario generator
		/// </summary>
		/// <example>
		/// The kye associated with the curve as stored in a file, "corpratecurve", the name of the curve, "US Gov. Corperate Bond Yeilds", the name of the yield curve storage type to use, "CubicInterp"
		/// and the values that are defined for the yield curve storage type
		/// </example>
		/// <param name="aID">Unique key identifier</param>
		/// <param name="aName">Name of the curve</param>
		/// <param name="aFactoryName">Name of the type of yield curve to make</param>
		/// <param name="aQualityScale">Name of the scaling value</param>
		/// <param name="aQualityLevel">Specific value of scaling</param>
		public void AddYieldCurve(string aID, string aName, string aFactoryName, string aQualityScale, string aQualityLevel)
		{
			YieldCurveDescriptor ycd = new YieldCurveDescriptor(aName, aFactoryName, aQualityScale, aQualityLevel);
			// The factory name becomes the descriptor's storage type. It is only checked when an
			// environment using this curve is read.
			this.curves.Add(aID, ycd);		
		}
		/// <summary>
		/// Returns the information needed to generate or re-author a particular yield curve
		/// </summary>
		/// <example>
		/// Given the key "corpratecurve", ycd will be initialized to the name of the curve, "US Gov. Corperate Bond Yeilds", the name of the yield curve storage type to use, "CubicInterp", and the values that are defined for the yield curve storage type
		/// </example>
		/// <param name="aID">Unique identifier of a curve stored in the ScenarioCollection</param>
		/// <returns>YieldCurveDescriptor that defines a yield curve</returns>
		public IYieldCurveDescriptor GetYieldCurveDescriptor(string aID)
		{
			YieldCurveDescriptor ycd;
			if (this.curves.Contains(aID))
			{
				ycd = (YieldCurveDescriptor)this.curves[aID];
			}
			else
			{
				ycd = null;
			}
			return ycd;
		}

		/// <summary>
		/// Add a new method for making a yield curve based on storage of a yield curve.
		/// </summary>
		/// <param name="aID">Unique name of the yield curve storage type</param>
		/// <param name="y">Object which will store a yield curve</param>
		public void AddYieldCurveFactory(string aID, IYieldCurveFactory y)
		{
			// A name already registered, including the six built-in ones, throws.
			this.curveFactories.Add(aID, y);
		}

		/// <summary>
		/// Get an empty yield curve of the storage type specified by the given ID.
		/// Ths ID need not be ued in the yield curve list.
		/// </summary>
		/// <remarks>This function is intended for private use only.</remarks>
		/// <param name="aID">Unique name of the yield curve storage type</param>
		/// <returns>Empty Yield Curve of the specified type</returns>
		private IYieldCurve GetNewYieldCurve(string aID)
		{
			if (curveFactories.Contains(aID))
			{
				IYieldCurveFactory ycf = (IYieldCurveFactory)curveFactories[aID];
				return ycf.makeInstance();
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Opens xml file specified in path name and reads in the header, scenario collection values, yield curve definitions, initial
		/// environment conditions
		/// After a successful open scenarios can be accessed by calls to GetScenario
		/// </summary>
		/// <param name="pathName">Path name of file (need not end in .xml)</param>
		/// <returns>False if pathname is empty, the initial path and file name are not valid, or there is a problem with reading the file.</returns>
		public bool OpenReadXml(string pathName)
		{
			// Only one file may be open at a time, for reading or writing.
			if (reader != null)
			{
				return false;
			}
			if (writer != null)
			{
				return false;
			}
			// Clears everything loaded before, including in-memory scenarios.
			this.Initialize();
		
			// A path without an extension gets .xml; any other extension is refused.
			if (!Path.HasExtension(pathName))
			{
				pathName = Path.ChangeExtension(pathName, ".xml");
			}
			
			if (!String.Equals(Path.GetExtension(pathName).ToLower(), ".xml"))
			{
				return false;
			}

			// The index sits beside the data file: a.xml pairs with a.offsets.xml, keeping the
			// case of the original extension.
			String offsetFile = Path.ChangeExtension(pathName, ".offsets" + Path.GetExtension(pathName));
			if (!File.Exists(pathName))
			{
				MessageBox.Show(pathName + " does not exist and will not be read.", "DradeTec message", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				reader = null;
				return false;
			}
			if (!File.Exists(offsetFile))
			{
				MessageBox.Show(offsetFile + " does not exist so " + pathName + " was not opened.", "DradeTec message", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				reader = null;
				return false;
			}
			// The index is loaded first; GetScenario finds every scenario through it.
			fileIndex.Read(offsetFile);
			fs = new System.IO.FileStream(pathName, System.IO.FileMode.Open);
			reader = new System.Xml.XmlTextReader(fs);
			// Whitespace nodes are skipped, so each Read lands on an element, text or end tag.
			reader.WhitespaceHandling = WhitespaceHandling.None;
			// External resources named in the file are not fetched.
			reader.XmlResolver = null;
			if (!ReadXmlHeader())
			{
				CloseReadXml();
				return false;
			}
			// File mode: scenarios stay on disk until asked for.
			this.inMemory = false;
			return true;
		}

		/// <summary>Reads in the header, scenario collection values, yield curve definitions, initial environment conditions</summary>
		protected bool ReadXmlHeader()
		{
			if (reader == null)
			{
				return false;
			}
			try 
			{
				string xmlHeader;
				// Sections before Scenarios may come in any order. Each is matched by name, and
				// other elements are passed over.
				while (true)
				{
					if (!reader.Read())
					{
						return false;
					}
					if (reader.NodeType == XmlNodeType.Element)
					{
						xmlHeader = reader.Name;
						switch (xmlHeader)
						{
							case "CreationInfo":
								while (true)
								{
									if (!reader.Read())
									{
										return false;
									}
									if (reader.NodeType == XmlNodeType.Element)
									{
										xmlHeader = reader.Name;
										switch (xmlHeader)
										{
											case "Generator":
												this.Generator = reader.ReadString();
												break;
											case "GeneratorSeed":
												this.GeneratorSeed = reader.ReadString();
												break;
											case "CreationDate":
												this.CreationDate = reader.ReadString();
												break;
											case "CreatorName":
												this.CreatorName = reader.ReadString();
												break;
											case "Comments":
												this.Comments = reader.ReadString();
												break;
										}
									}
									// Every child is read through its own end tag by ReadString,
									// so only the end tag of CreationInfo carries this name here.
									if (reader.Name == "CreationInfo")
									{
										break;
									}
								}
								break;
							case "StructureInfo":
								while (true)
								{
									if (!reader.Read())
									{
										return false;
									}
									if (reader.NodeType == XmlNodeType.Element)
									{
										xmlHeader = reader.Name;
										switch (xmlHeader)
										{
											// Each setter rebuilds startDate from the three parts.
											case "Startday":
												StartDay = Convert.ToInt32(reader.ReadString());
												break;
											case "Startmonth":
												StartMonth = Convert.ToInt32(reader.ReadString());
												break;
											case "Startyear":
												StartYear = Convert.ToInt32(reader.ReadString());
												break;
											case "MonthsPerPeriod":
												MonthsPerPeriod = Convert.ToInt32(reader.ReadString());
												break;
										}
									}
									if (reader.Name == "StructureInfo")
									{
										break;
									}
								}
								break;
							case "Countries":
								while (true)
								{
									if (!reader.Read())
									{
										return false;
									}
									if (reader.NodeType == XmlNodeType.Element)
									{
										// The first attribute is the id, as OpenWriteXml writes
										// it; a duplicate id throws.
										string atr = reader.GetAttribute(0);
										this.Countries.Add(atr, reader.ReadString());
									}
									if (reader.Name == "Countries")
									{
										break;
									}
								}
								break;
							case "Currencies":
								// The first attribute of Currencies is the base currency.
								baseCurrency = reader.GetAttribute(0);
								while (true)
								{
									if (!reader.Read())
									{
										return false;
									}
									if (reader.NodeType == XmlNodeType.Element)
									{
										string atr = reader.GetAttribute(0);
										CurrencyNameQuotation cnq = new CurrencyNameQuotation();
										// The second attribute is the quotation; any text but
										// direct or indirect maps to none.
										string quotation = reader.GetAttribute(1);
										switch(quotation)
										{
											case "direct":
												cnq.Quotation = ExchangeRateQuotationType.direct;
												break;
											case "indirect":
												cnq.Quotation = ExchangeRateQuotationType.indirect;
												break;
											default:
												cnq.Quotation = ExchangeRateQuotationType.none;
												break;
										}
										cnq.Name = reader.ReadString();
										this.currencies.Add(atr, cnq);
									}
									if (reader.Name == "Currencies")
									{
										break;
									}
								}
								break;
							case "YieldCurves":
								while (true)
								{
									if (!reader.Read())
									{
										return false;
									}
									// Matched by name only. The start tag opens a descriptor, and
									// the inner loop consumes everything through its end tag.
									if (reader.Name == "YieldCurve")
									{
										string atr = reader.GetAttribute(0);
										YieldCurveDescriptor ycd = new YieldCurveDescriptor();
										while (true)
										{
											if (!reader.Read())
											{
												return false;
											}
											if (reader.NodeType == XmlNodeType.Element)
											{
												xmlHeader = reader.Name;
												switch (xmlHeader)
												{
													case "Name":
														ycd.Name = reader.ReadString();
														break;
													case "QualityLevel":
														ycd.QualityLevel = reader.ReadString();
														break;
													case "QualityScale":
														ycd.QualityScale = reader.ReadString();
														break;
													case "Type":
														ycd.StorageType = reader.ReadString();
														break;
												}
											}
											if (reader.Name == "YieldCurve")
											{
												break;
											}
										}
										// Descriptors are rebuilt through AddYieldCurve, so a
										// repeated curve id throws.
										AddYieldCurve(atr, ycd.Name, ycd.StorageType, ycd.QualityScale, ycd.QualityLevel);
									}
									if (reader.Name == "YieldCurves")
									{
										break;
									}
								}
								break;
							case "EquityTypes":
								while (true)
								{
									if (!reader.Read())
									{
										return false;
									}
									if (reader.NodeType == XmlNodeType.Element)
									{
										string atr = reader.GetAttribute(0);
										this.EquityTypes.Add(atr, reader.ReadString());
									}
									if (reader.Name == "EquityTypes")
									{
										break;
									}
								}
								break;
							case "MiscRates":
								while (true)
								{
									if (!reader.Read())
									{
										return false;
									}
									if (reader.NodeType == XmlNodeType.Element)
									{
										string atr = reader.GetAttribute(0);
										this.MiscRates.Add(atr, reader.ReadString());
									}
									if (reader.Name == "MiscRates")
									{
										break;
									}
								}
								break;
						}
					}
					// Header reading ends at the Scenarios start tag.
					if (reader.NodeType == XmlNodeType.Element && reader.Name == "Scenarios")
					{
						break;
					}
				}
				while (true)
				{
					if (!reader.Read())
					{
						return false;
					}
					// With no initial conditions the writer emits an empty InitialConditions
					// element. Skipping it keeps the inner loop from reading on into the
					// scenarios.
					if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
					{
						xmlHeader = reader.Name;
						if (xmlHeader == "InitialConditions")
						{
							while (true)
							{
								if (!reader.Read())
								{
									return false;
								}
								if (reader.NodeType == XmlNodeType.Element)
								{
									xmlHeader = reader.Name;
									switch (xmlHeader)
									{
										case "EconConditions":
											reader.MoveToFirstAttribute();
											string datestr = reader.Value;
											// Dates are written as yyyy-mm-dd; dropping the dashes
											// gives the yyyymmdd integer.
											datestr = datestr.Replace("-","");
											string cntStr = "";
											// The Country attribute is optional and defaults to an
											// empty string.
											if (reader.MoveToNextAttribute())
											{
												cntStr = reader.Value;
											}
											EconEnvironment ee = new EconEnvironment();
											ee.Initialize(Convert.ToInt32(datestr), cntStr);
											ReadXmlEconEnvironment(ee);
											this.AddInitialConditions(ee);
											break;
									}
								}
								if (reader.Name == "InitialConditions")
								{
									break;
								}
							}
						}
					}
					// Leaves the reader on the first Scenario start tag, where ReadXml begins, or
					// on the Scenarios end tag when there are none.
					if ((reader.NodeType == XmlNodeType.Element && reader.Name == "Scenario") || (reader.NodeType == XmlNodeType.EndElement && reader.Name == "Scenarios"))
					{
						break;
					}
				}
			}
			catch (XmlException )
			{
				// Only XML and reader-state errors give false. A badly formed number in the header
				// throws out of OpenReadXml.
				return false;
			}
			catch (InvalidOperationException )
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Call to close the open reader
		/// </summary>
		public void CloseReadXml()
		{
			if (this.reader == null)
			{
				return;
			}
			this.reader.Close();
			this.fs.Close();
			// Clearing reader is what lets another file be opened.
			this.reader = null;
		}

		/// <summary>
		/// Opens xml file specified in path name and reads scenario collection values, yield curve definitions, initial environment
		/// conditions and each scenario into memory
		/// </summary>
		/// <param name="pathName">Path name of file (need not end in .xml)</param>
		/// <returns></returns>
		public bool ReadXml(string pathName)
		{
			if (!OpenReadXml(pathName))
			{
				return false;
			}
			// Set after opening because OpenReadXml switches to file mode; the dictionary then
			// holds every scenario.
			this.inMemory = true;
			
			// A do-while, since OpenReadXml left the reader already on the first Scenario element.
			do	
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					string scenarioHeader;
					scenarioHeader = reader.Name;

					
					switch (scenarioHeader)
					{
						case "Scenario" :
							reader.MoveToFirstAttribute();
							string scenarioID = reader.Value;
							Scenario s = new Scenario();
							s.Initialize(scenarioID);
							// Weight, Risk, Pattern and Level are written all or none; the counts
							// only test whether they are present.
							if (reader.AttributeCount > 1)
							{
								s.Weight = Convert.ToDouble(reader.GetAttribute("Weight"));
								s.Risk = reader.GetAttribute("Risk");
							}
							if (reader.AttributeCount > 3)
							{
								s.Pattern = reader.GetAttribute("Pattern");
								s.Level = Convert.ToDouble(reader.GetAttribute("Level"));
							}
							if (!ReadXmlScenario(s))
							{
								CloseReadXml();
								return false;
							}
							// A repeated scenario ID throws.
							this.scenarios.Add(scenarioID, s);
							break;
					}
				}	
			} 
			while (reader.Read());
			// Everything is in memory now, so the file is closed.
			CloseReadXml();
			return true;
		}
		
		protected bool ReadXmlScenarioAtOffset(long offset, Scenario s)
		{
			// After ReadXml closes the file the reader is null, so in-memory collections never get
			// past here.
			if (reader == null)
			{
				return false;
			}
			fs.Seek(offset, SeekOrigin.Begin);
			if (!inMemory)
			{
				// A fresh reader on the moved stream, since the old one's buffered position no
				// longer matches. It starts mid-document at the Scenario element.
				reader = new XmlTextReader (fs);
				reader.WhitespaceHandling = WhitespaceHandling.None;
				reader.XmlResolver = null;
			}
			if (!reader.Read())
			{
				return false;
			}
			if (reader.Name == "Scenario")
			{
				// Attributes are taken by position here, so they must stay in the order
				// WriteXmlScenario writes them: ID, Weight, Risk, Pattern, Level.
				reader.MoveToFirstAttribute();
				string scenarioID = reader.Value;
				s.Initialize(scenarioID);
				                
				if (reader.AttributeCount > 1)
				{
					reader.MoveToNextAttribute();
					s.Weight = Convert.ToDouble(reader.Value);
					reader.MoveToNextAttribute();
					s.Risk = reader.Value;
				}
				if (reader.AttributeCount > 3)
				{
					reader.MoveToNextAttribute();
					s.Pattern = reader.Value;
					reader.MoveToNextAttribute();
					s.Level = Convert.ToDouble(reader.Value);
				}
				if (!ReadXmlScenario(s))
				{
					return false;
				}
			}
			else
			{
				fs.Close();
			}
			return true;
		}

		/// <summary>Assumes reader is opened</summary>
		/// <param name="s"></param>
		protected bool ReadXmlScenario(Scenario s)
		{
			string xmlScenarioHeader;
			string date;
			string cnt;
			EconEnvironment e = null;
			if (reader == null)
			{
				return false;
			}
			// Reads environments and exchange rates until this scenario's end tag.
			while (true)
			{
				if (!reader.Read())
				{
					return false;
				}
				if (reader.NodeType == XmlNodeType.Element)
				{
					xmlScenarioHeader = reader.Name;
					switch (xmlScenarioHeader)
					{
						case "EconConditions":
							reader.MoveToFirstAttribute();
							date = reader.Value;
							date = date.Replace("-","");
							cnt = "";
							if (reader.MoveToNextAttribute())
							{
								cnt = reader.Value;
							}
							e = new EconEnvironment();
							e.Initialize(Convert.ToInt32(date), cnt);
							if (!ReadXmlEconEnvironment(e))
							{
								return false;
							}
							s.AddEnvironment(e);
							break;
						case "ExchRates":
							if (!reader.Read())
							{
								return false;
							}
							// Each ExchRate has Date, then Currency. ReadString leaves the reader
							// on its end tag, and the next Read moves to the following rate or the
							// ExchRates end tag.
							while (reader.Name != "ExchRates")
							{
								reader.MoveToFirstAttribute();
								date = reader.Value;
								date = date.Replace("-","");
								cnt = "";
								if (reader.MoveToNextAttribute())
								{
									cnt = reader.Value;
								}
								reader.MoveToElement();
								s.AddExchangeRate(Convert.ToInt32(date), cnt, Convert.ToDouble(reader.ReadString()));
								if (!reader.Read())
								{
									return false;
								}
							}
							break;
					}
				}
				if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "Scenario")
				{
					break;
				}
			}
			return true;
		}

		protected bool ReadXmlEconEnvironment(EconEnvironment e)
		{
			string xmlEconHeader;
			string grade;
			string pname;
			double income = 0;
			double growth = 0;
			IYieldCurveDescriptor ycd;
			IYieldCurve yc = null;
			IYieldCurveFactory ycf = null;
			if (reader == null)
			{
				return false;
			}
			while (true)
			{
				if (!reader.Read())
				{
					return false;
				}
				if (reader.NodeType == XmlNodeType.Element)
				{
					xmlEconHeader = reader.Name;
					switch (xmlEconHeader)
					{
						case "YieldCurve":
							reader.MoveToFirstAttribute();
							grade = reader.Value;
							// Curves are resolved through the collection's descriptors; an unknown
							// grade or storage type stops the read.
							ycd = GetYieldCurveDescriptor(grade);
							if (ycd == null)
							{
								MessageBox.Show("Unknown yield curve type: " + grade + " Yield curve will contain zeroes", "Error reading scenario data");
								return false;
							}
							if (!curveFactories.Contains(ycd.StorageType))
							{
								MessageBox.Show("Unknown yield curve storage type: " + ycd.StorageType + ". Yield curve will contain zeroes.", "Error reading economic scenario data");
								return false;
							}
							ycf = (IYieldCurveFactory)curveFactories[ycd.StorageType];
							yc = ycf.makeInstance();
								
							reader.MoveToElement();
							// An empty YieldCurve element stores no values.
							while (!reader.IsEmptyElement)
							{
								if (!reader.Read())
								{
									return false;
								}
								if (reader.NodeType == XmlNodeType.Element)
								{
									// Each value element's first attribute is its name, as
									// WriteXmlEconEnvironment writes N.
									string d = reader.GetAttribute(0);
									yc.SetStoredValue(d, Convert.ToDouble(reader.ReadString()));
								}
								if (reader.Name == "YieldCurve")
								{
									break;
								}
							}
							e.AddCurve(grade, yc);
							break;
						case "EquityReturn":
							reader.MoveToFirstAttribute();
							pname = reader.Value;
							// Reset for each return, so a missing Income or Growth reads as zero.
							income = 0;
							growth = 0;
							reader.MoveToElement();
							while (true)
							{
								if (!reader.Read())
								{
									return false;
								}
								if (reader.NodeType == XmlNodeType.Element)
								{
									switch (reader.Name)
									{
										case "Income":
											income = Convert.ToDouble(reader.ReadString());
											break;
										case "Growth":
											growth = Convert.ToDouble(reader.ReadString());
											break;
									}
								}
								if (reader.Name == "EquityReturn")
								{
									break;
								}
							}
							e.AddEquityReturns(pname, income, growth);
							break;
						case "MiscRate":
							reader.MoveToFirstAttribute();
							pname = reader.Value;
							reader.MoveToElement();
							e.AddMiscRate(pname, Convert.ToDouble(reader.ReadString()));
							break;
						}
					}
				// Stops at this environment's end tag.
				if (reader.NodeType == XmlNodeType.EndElement && (reader.Name == "EconConditions" ||reader.Name == "InitialConditions"))
				{
					break;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Opens file in XML format for writing until CloseWriteXml is called
		/// </summary>
		/// <param name="pathName">File path name, should end in .xml, otherwise .xml is tacked on the end</param>
		/// <returns></returns>
		public bool OpenWriteXml(string pathName)
		{
			if (reader != null)
			{
				return false;
			}
			if (writer != null)
			{
				return false;
			}
		
			if (!Path.HasExtension(pathName))
			{
				pathName = Path.ChangeExtension(pathName, ".xml");
			}
			if (!String.Equals(Path.GetExtension(pathName).ToLower(), ".xml"))
			{
				return false;
			}
			// A missing directory is created only if the user agrees.
			if (!String.IsNullOrEmpty(Path.GetDirectoryName(pathName)) && !Directory.Exists(Path.GetDirectoryName(pathName)))
			{
				DialogResult dr = MessageBox.Show("The directory " + Path.GetDirectoryName(pathName) + " does not currently exist. Would you like to create it?", "Writing Scenario Collection", MessageBoxButtons.YesNo);
				if (dr.Equals(DialogResult.Yes))
				{
					Directory.CreateDirectory(Path.GetDirectoryName(pathName));
				}
				else
				{
					return false;
				}
			}
			// A fresh index; the offsets WriteXmlScenario records refer to this file.
			fileIndex = new FileIndex();
			// FileMode.Create overwrites an existing file.
			fs = new FileStream(pathName, FileMode.Create);
			writer = new XmlTextWriter(fs, System.Text.Encoding.UTF8);
			writer.Formatting = Formatting.Indented;
			writer.WriteStartDocument();
			
			writer.WriteStartElement("ScenarioCollection");
			writer.WriteStartElement("CreationInfo");
				writer.WriteElementString("Generator", this.Generator);
				writer.WriteElementString("GeneratorSeed", this.GeneratorSeed);
				writer.WriteElementString("CreatorName", this.CreatorName);
				writer.WriteElementString("CreationDate", this.CreationDate);
				writer.WriteElementString("Comments", this.Comments);
			writer.WriteEndElement();//end of CreationInfo
			writer.WriteStartElement("StructureInfo");
				writer.WriteElementString("Startday", StartDay.ToString());
				writer.WriteElementString("Startmonth", StartMonth.ToString());
				writer.WriteElementString("Startyear", StartYear.ToString());
				writer.WriteElementString("MonthsPerPeriod", MonthsPerPeriod.ToString());
			writer.WriteEndElement();//end of StructureInfo
			// Sections are written only when non-empty; ReadXmlHeader finds them by name.
			if (this.Curves.Count > 0)
			{
				writer.WriteStartElement("YieldCurves");
				foreach (String curveID in Curves.Keys)
				{
					writer.WriteStartElement("YieldCurve");
					writer.WriteAttributeString("id", curveID);
				
					YieldCurveDescriptor ycd = (YieldCurveDescriptor)Curves[curveID];
					writer.WriteElementString("Name", ycd.Name);
					writer.WriteElementString("QualityScale", ycd.QualityScale);
					writer.WriteElementString("QualityLevel", ycd.QualityLevel);
					writer.WriteElementString("Type", ycd.StorageType);
						
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
			if (this.Countries.Count > 0)
			{
				writer.WriteStartElement("Countries");
					foreach (String cnt in Countries.Keys)
					{
						writer.WriteStartElement("Country");
						writer.WriteAttributeString("id", cnt);
						writer.WriteString(this.Countries[cnt].ToString());
						writer.WriteEndElement();
					}
				writer.WriteEndElement();//end of Countries
			}
			if (this.Currencies.Count > 0)
			{
				writer.WriteStartElement("Currencies");
				// Base must stay the first attribute; ReadXmlHeader reads it by position.
				writer.WriteAttributeString("Base", this.baseCurrency);
				foreach (string cur in Currencies.Keys)
				{
					writer.WriteStartElement("Currency");
					writer.WriteAttributeString("id", cur);
					CurrencyNameQuotation cnq = (CurrencyNameQuotation)this.Currencies[cur];
					writer.WriteAttributeString("Quotation", cnq.QuotationMethodString());
					writer.WriteString(cnq.Name);
					writer.WriteEndElement();
				}
				writer.WriteEndElement();//end of Currencies
			}
			if (this.EquityTypes.Count > 0)
			{
				writer.WriteStartElement("EquityTypes");
					foreach (String et in EquityTypes.Keys)
					{
						writer.WriteStartElement("EquityType");
						writer.WriteAttributeString("id", et);
						writer.WriteString(EquityTypes[et].ToString());
						writer.WriteEndElement();
					}
				writer.WriteEndElement();//end of EquityTypes
			}
			if (this.MiscRates.Count > 0)
			{
				writer.WriteStartElement("MiscRates");
					foreach (String mr in MiscRates.Keys)
					{
						writer.WriteStartElement("Item");
						writer.WriteAttributeString("id", mr);
						writer.WriteString(MiscRates[mr].ToString());
						writer.WriteEndElement();
					}
				writer.WriteEndElement();//end of MiscRates
			}
			// Scenarios and the ScenarioCollection root are left open for WriteXmlScenario;
			// CloseWriteXml ends both.
			writer.WriteStartElement("Scenarios");
			writer.WriteStartElement("InitialConditions");
				if (this.initialConditions.Count > 0)
				{
					EconEnvironment ee;
					System.Collections.IDictionaryEnumerator fe = initialConditions.GetEnumerator();
					while (fe.MoveNext())
					{
						ee = (EconEnvironment)fe.Value;
						// Written as EconConditions inside InitialConditions, the layout
						// ReadXmlHeader expects.
						WriteXmlEconEnvironment(ee, false);
					}
				}
				writer.WriteEndElement();
			return true;
		}

		/// <summary>
		/// Writes the entire scenario collection to the xml file given by the path name and it's associated offsets file, pathname.offsets.xml
		/// </summary>
		/// <param name="pathName">Path name of file (ending in ".xml")</param>
		/// <returns></returns>
		public bool WriteXml (string pathName)
		{
			if (!OpenWriteXml(pathName))
			{
				return false;
			}
			
			System.Collections.IDictionaryEnumerator tse;
			tse = scenarios.GetEnumerator();
			while (tse.MoveNext())
			{
				// In-memory scenarios are written in insertion order.
				WriteXmlScenario((Scenario)tse.Value);
			}
			CloseWriteXml();
			return true;
		}
		protected void WriteXmlScenario(IScenario s)
		{
			// Flush first so fs.Position counts all text written so far.
			writer.Flush();
			DateCountry dc;
			
			ScenarioInfo si = new ScenarioInfo();
			si.Risk = s.Risk;
			si.Weight = s.Weight;
			si.Pattern = s.Pattern;
			si.Level = s.Level;
			// The offset must fall before the Scenario start tag, with only whitespace after it,
			// since ReadXmlScenarioAtOffset reads that element first. It is always positive
			// because the header comes before it.
			si.offset = fs.Position + 2;
			// this seem a bit of a kluge, but it gets it right
			fileIndex.AddItem(s.ID, si);
			
			writer.WriteStartElement("Scenario");
			writer.WriteAttributeString("ID", s.ID);
			// Weight, Risk, Pattern and Level go out together or not at all; readers test the
			// attribute count for them.
			if (s.Risk.Length > 0 || s.Weight > 0 || s.Pattern.Length > 0 || s.Level != 0)
			{
				writer.WriteAttributeString("Weight", s.Weight.ToString());
				writer.WriteAttributeString("Risk", s.Risk);
				writer.WriteAttributeString("Pattern", s.Pattern);
				writer.WriteAttributeString("Level", s.Level.ToString());
			}
			if (s.ExchangeRates.Count > 0)
			{
				writer.WriteStartElement("ExchRates");

				System.Collections.IDictionaryEnumerator ide = s.ExchangeRates.GetEnumerator();
				while (ide.MoveNext())
				{
					dc = (DateCountry)ide.Key;
					writer.WriteStartElement("ExchRate");
					// The yyyy-mm-dd form, which the readers strip of dashes.
					writer.WriteAttributeString("Date", dateToString(dc.DateNum));
					writer.WriteAttributeString("Currency", dc.Country);
					writer.WriteString(ide.Value.ToString());
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
			foreach(EconEnvironment ee in s.Path.Values)
			{
				WriteXmlEconEnvironment(ee, false);
			}
			writer.WriteEndElement();
		}
		protected void WriteXmlEconEnvironment(EconEnvironment e, bool initial)
		{
			if (initial)
			{
				writer.WriteStartElement("InitialConditions");
			}
			else
			{
				writer.WriteStartElement("EconConditions");
			}
			writer.WriteAttributeString("Date", dateToString(e.Date));
			writer.WriteAttributeString("Country", e.Country);
			
			if (e.YieldCurves.Count > 0)
			{
				System.Collections.IDictionaryEnumerator yce;
				yce = e.YieldCurves.GetEnumerator();
				while (yce.MoveNext())
				{
					IYieldCurve yc = (IYieldCurve)yce.Value;
					writer.WriteStartElement("YieldCurve");
					// Grade must stay the first attribute; the reader takes it by position.
					writer.WriteAttributeString("Grade", yce.Key.ToString());
					foreach (string s in yc.StoredValues.Keys)
					{
						writer.WriteStartElement("V");
						writer.WriteAttributeString("N", s);
						writer.WriteString(yc.StoredValues[s].ToString());
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
				}
			}
			if (e.EquityReturns.Count > 0)
			{
				System.Collections.IDictionaryEnumerator tse;
				tse = e.EquityReturns.GetEnumerator();
				while (tse.MoveNext())
				{
					EquityReturnSplit ers = (EquityReturnSplit)tse.Value;
					writer.WriteStartElement("EquityReturn");
					writer.WriteAttributeString("id", tse.Key.ToString());
					writer.WriteElementString("Income", ers.income.ToString());
					writer.WriteElementString("Growth", ers.growth.ToString());
					writer.WriteEndElement();
				}
			}
			if (e.MiscRates.Count > 0)
			{
				System.Collections.IDictionaryEnumerator tse;
				tse = e.MiscRates.GetEnumerator();
				while (tse.MoveNext())
				{
					writer.WriteStartElement("MiscRate");
					writer.WriteAttributeString("id", tse.Key.ToString());
					writer.WriteString(tse.Value.ToString());
					writer.WriteEndElement();
				}
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Closes xml file open for writing created by call to OpenWriteXml
		/// </summary>
		public void CloseWriteXml()
		{
			if (writer == null)
			{
				return;
			}
			// Ends Scenarios and the root element left open by OpenWriteXml.
			writer.WriteEndElement();
			writer.WriteEndElement();
			writer.WriteEndDocument();
			writer.Flush();
			writer.Close();
			fs.Close();
			// fs.Name is still available after Close. The index goes beside the data file as
			// NAME.offsets.xml.
			String offsetFile = Path.ChangeExtension(fs.Name, ".offsets" + Path.GetExtension(fs.Name));
			fileIndex.Write(offsetFile);
			// Clearing writer lets another file be opened.
			writer = null;
		}
		/// <summary>
		/// Turns yyyymmdd into yyyy-mm-dd with a two-digit month and day. The year is not padded,
		/// e.g. 10203 gives 1-02-03.
		/// </summary>
		private string dateToString(int date)
		{
			int y = date / 10000;
			int m = (date / 100) % 100;
			int d = date % 100;
			string ms, ds;
			if (m < 10)
			{
				ms = "0" + m.ToString();
			}
			else
			{
				ms = m.ToString();
			}
			if (d < 10)
			{
				ds = "0" + d.ToString();
			}
			else
			{
				ds = d.ToString();
			}
			return y.ToString() + "-" + ms + "-" + ds;
		}
		#endregion
	}
}
