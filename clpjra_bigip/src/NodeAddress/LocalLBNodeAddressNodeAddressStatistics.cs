/*
 * Serializable SOAP type returned by get_statistics, holding an array of
 * LocalLBNodeAddressNodeAddressStatisticEntry; the property stores and returns the array reference
 * itself.
 */
namespace NodeAddress {
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.SoapTypeAttribute("LocalLB.NodeAddress.NodeAddressStatistics", "urn:iControl")]
    public partial class LocalLBNodeAddressNodeAddressStatistics {
        
        private LocalLBNodeAddressNodeAddressStatisticEntry[] statisticsField;
        
        /// <remarks/>
        public LocalLBNodeAddressNodeAddressStatisticEntry[] statistics {
            get {
                return this.statisticsField;
            }
            set {
                this.statisticsField = value;
            }
        }
    }
}
