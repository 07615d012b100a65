/*
 * SOAP client proxy over SoapHttpClientProtocol for the node address service. Each method packs
 * its arguments into an object array and calls Invoke with the remote operation name, while the
 * RPC attributes set the request and response namespaces. DebuggerStepThrough makes the debugger
 * step over these wrappers.
 */
namespace NodeAddress {
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="LocalLB.NodeAddressBinding", Namespace="urn:iControl")]
    public partial class LocalLBNodeAddress : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public LocalLBNodeAddress() {
            // Url is a fixed endpoint set at construction; assign Url before calling to reach a
            // different host.
            this.Url = "https://url_to_service/iControl/iControlPortal.cgi";
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:iControl:LocalLB/NodeAddress", RequestNamespace="urn:iControl:LocalLB/NodeAddress", ResponseNamespace="urn:iControl:LocalLB/NodeAddress")]
        public void set_session_enabled_state(string[] node_addresses, CommonEnabledState[] states) {
            // Both arrays go out as given, with no length check here.
            this.Invoke("set_session_enabled_state", new object[] {
                        node_addresses,
                        states});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:iControl:LocalLB/NodeAddress", RequestNamespace="urn:iControl:LocalLB/NodeAddress", ResponseNamespace="urn:iControl:LocalLB/NodeAddress")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public LocalLBNodeAddressNodeAddressStatistics get_statistics(string[] node_addresses) {
            object[] results = this.Invoke("get_statistics", new object[] {
                        node_addresses});
            // Invoke returns the decoded return values in order; results[0] is the single "return"
            // element, cast to the statistics type, and the cast throws if the value is of another
            // type.
            return ((LocalLBNodeAddressNodeAddressStatistics)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:iControl:LocalLB/NodeAddress", RequestNamespace="urn:iControl:LocalLB/NodeAddress", ResponseNamespace="urn:iControl:LocalLB/NodeAddress")]
        public void set_ratio(string[] node_addresses, long[] ratios) {
            this.Invoke("set_ratio", new object[] {
                        node_addresses,
                        ratios});
        }
    }
}
