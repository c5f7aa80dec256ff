namespace DradeTec
{
	/// <summary>
	/// Enumerates the types of exchange rate quotations.
	/// </summary>
	public enum ExchangeRateQuotationType
	{
		/// <summary>
		/// Declared first, so direct is the enum's default value, not none.
		/// </summary>
		direct,
		indirect,
		none
	}
}
