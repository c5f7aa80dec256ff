namespace DradeTec
{
	/// <summary>
	/// A currency name together with its quotation method.
	/// </summary>
	public class CurrencyNameQuotation
	{
		/// <summary>
		/// Initialize a new instance of the class.
		/// </summary>
		public CurrencyNameQuotation()
		{
			// Defaults give an empty name and no quotation method.
			Name = "";
			Quotation = ExchangeRateQuotationType.none;
		}

		/// <summary>
		/// Initialize a new instance of the class.
		/// </summary>
		/// <param name="aName"> A string representing the name of the currency.</param>
		/// <param name="aQuotation"> An object of type ExchangeRateQuotationType representing the notation.</param>
		public CurrencyNameQuotation(string aName, ExchangeRateQuotationType aQuotation)
		{
			Name = aName;
			Quotation = aQuotation;
		}

		/// <summary>
		/// Maps the quotation to its text; any value other than direct or indirect, including none,
		/// gives "none".
		/// </summary>
		public string QuotationMethodString() 
		{
			switch (Quotation)
			{
				case ExchangeRateQuotationType.direct : return "direct";
				case ExchangeRateQuotationType.indirect : return "indirect";
				default: return "none";	
			}
		}
		public string Name;
		public ExchangeRateQuotationType Quotation;
	}
}
