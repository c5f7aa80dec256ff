/*
 * Pairs the income and growth parts of one equity class's return, both starting at 0.0.
 */
namespace DradeTec
{
	public class EquityReturnSplit
	{
        public double income;
        public double growth;

        public EquityReturnSplit()
        {
            income = 0.0;
            growth = 0.0;
        }
    }
}
