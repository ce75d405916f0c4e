/*
 * Plain data holders with public fields and no behavior, filled from a parsed config and read by
 * the validators and tests.
 */
using System;
using System.Collections.ObjectModel;

namespace MupDataLibrary
{
    public class ReturnCodeData
    {
        public String returnCodeNameData;
        /// <summary>
        /// The return-code check requires each value to belong to one name only.
        /// </summary>
        public int returnCodeValueData;
    }

    public class VendorDataElementsAttributes
    {
        public String key;
        public String containerSupport;
        public String switchAttribute;
        public String value;
        public String enclose;
        public String valuedelimiter;
        /// <summary>
        /// When this is true, an empty value is reported by the behavior check.
        /// </summary>
        public bool requiresvalue;
    }

    public class BehavioursData
    {
        public String behaviorNameData;
        public ObservableCollection<VendorDataElementsAttributes> vendorDataElements;
        public bool cmdWithContainer;
    }

    public class ExecutableData
    {
        public String exepath;
        public String executableArchitecture;
        public String commandLineParameter;
        public String executableName;
        public int timeout;
    }
}
