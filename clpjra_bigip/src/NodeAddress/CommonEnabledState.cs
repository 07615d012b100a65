namespace NodeAddress {
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.SoapTypeAttribute("Common.EnabledState", "urn:iControl")]
    public enum CommonEnabledState {
        
        /// <remarks/>
        STATE_DISABLED,

        /// <remarks/>
        STATE_ENABLED,
    }
}
