/*
 * A plain record of one scenario entry's offset, risk, pattern, weight and level. It can be built
 * empty or as a copy of another entry.
 */
namespace DradeTec
{
    public class ScenarioInfo
    {
        public long offset;
        public string Risk;
        public string Pattern;
        public double Weight;
        public double Level;

        public ScenarioInfo()
        {
            offset = 0;
            Risk = "";
            Pattern = "";
            Weight = 0.0;
            Level = 0.0;
        }

        /// <summary>
        /// Copies each field, and strings are immutable, so later changes to either object leave
        /// the other unchanged.
        /// </summary>
        public ScenarioInfo(ScenarioInfo info)
        {
            offset = info.offset;
            Risk = info.Risk;
            Pattern = info.Pattern;
            Weight = info.Weight;
            Level = info.Level;
        }
    }
}
