/*
 * Serializable SOAP type that carries a value as two signed long parts, high and low. The
 * properties store them as given; nothing here combines the parts into one number or checks their
 * ranges.
 */
namespace NodeAddress {
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.SoapTypeAttribute("Common.ULong64", "urn:iControl")]
    public partial class CommonULong64 {
        
        private long highField;
        
        private long lowField;
        
        /// <remarks/>
        public long high {
            get {
                return this.highField;
            }
            set {
                this.highField = value;
            }
        }
        
        /// <remarks/>
        public long low {
            get {
                return this.lowField;
            }
            set {
                this.lowField = value;
            }
        }
    }
}
