/*
 * Serializable SOAP type holding the statistics of one entry as an array of CommonStatistic; the
 * property stores and returns the array reference itself.
 */
namespace NodeAddress {
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.SoapTypeAttribute("LocalLB.NodeAddress.NodeAddressStatisticEntry", "urn:iControl")]
    public partial class LocalLBNodeAddressNodeAddressStatisticEntry {
        
        private CommonStatistic[] statisticsField;
        
        /// <remarks/>
        public CommonStatistic[] statistics {
            get {
                return this.statisticsField;
            }
            set {
                this.statisticsField = value;
            }
        }
    }
}
