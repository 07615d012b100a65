/*
 * Serializable SOAP type wrapping one statistic value as a CommonULong64; the property only stores
 * and returns the field, with no conversion.
 */
namespace NodeAddress {
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.SoapTypeAttribute("Common.Statistic", "urn:iControl")]
    public partial class CommonStatistic {
        
        private CommonULong64 valueField;
        
        /// <remarks/>
        public CommonULong64 value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
}
