/*
 * Describes a yield curve by name, storage type, quality scale and quality level. It keeps no
 * rates itself.
 */
namespace DradeTec
{
	public class YieldCurveDescriptor : IYieldCurveDescriptor
	{
        protected string name;
        protected string storageType;
        protected string qualityScale;
        protected string qualityLevel;
		public YieldCurveDescriptor()
		{
            //Initialize instance variables
            Name = "";
            QualityScale = "";
            QualityLevel = "";
            // "Empty" matches the storageType set by EmptyYieldCurve.
            StorageType = "Empty";
		}

        public YieldCurveDescriptor(string aName, string aFactoryName, string aScale, string aLevel)
        {
            Name = aName;
            // The factory name passed in is kept as the storage type, the same field each
            // YieldCurve subclass sets in its constructor.
            StorageType = aFactoryName;
            QualityScale = aScale;
            QualityLevel = aLevel;
        }

        // Properties
        public string Name
        {
            get {return name;}
            set {name = value;}
        }
        public string StorageType
        {
			get {return storageType;}
            set {storageType=value;}
        }
        public string QualityScale
        {
            get {return qualityScale;}
            set {qualityScale = value;}
        }
		public string QualityLevel
		{
			get {return qualityLevel;}
			set {qualityLevel=value;}
		}
    }

}
