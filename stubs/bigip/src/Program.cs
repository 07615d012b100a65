// Stand-in for a BIG-IP load balancer's iControl SOAP portal (LocalLB.NodeAddress only):
// http://ADDRESS:PORT/iControl/iControlPortal.cgi, basic auth, RPC/encoded requests and answers.
// Keeps each node address's session state and ratio in memory; statistic 4 (current connections) starts at
// the count given and, once the node is disabled, drops by one per query. Prints each call.
// Usage: mono bigip.exe PORT USER PASSWORD CONNECTIONS [ADDRESS (default 127.0.0.1)]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace Stubs.Bigip
{
    class Node
    {
        public bool Enabled = true;
        public long Ratio = 1;
        public long Connections;
    }

    static class Program
    {
        const string SoapEnv = "http://schemas.xmlsoap.org/soap/envelope/";
        const string Ns = "urn:iControl:LocalLB/NodeAddress";
        static readonly string[] StatNames = {
            "STATISTIC_SERVER_SIDE_BYTES_IN", "STATISTIC_SERVER_SIDE_BYTES_OUT",
            "STATISTIC_SERVER_SIDE_PACKETS_IN", "STATISTIC_SERVER_SIDE_PACKETS_OUT",
            "STATISTIC_SERVER_SIDE_CURRENT_CONNECTIONS" };

        static readonly Dictionary<string, Node> nodes = new Dictionary<string, Node>();
        static long connections;

        static int Main(string[] args)
        {
            if (args.Length < 4 || !long.TryParse(args[3], out connections))
            {
                Console.Error.WriteLine("Usage: bigip.exe PORT USER PASSWORD CONNECTIONS [ADDRESS]");
                return 1;
            }
            string auth = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(args[1] + ":" + args[2]));
            string prefix = "http://" + (args.Length > 4 ? args[4] : "127.0.0.1") + ":" + args[0] + "/iControl/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("listening on {0}iControlPortal.cgi", prefix);
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                HttpListenerResponse res = ctx.Response;
                string body;
                if (ctx.Request.Headers["Authorization"] != auth)
                {
                    Console.WriteLine("401 {0} {1}", ctx.Request.HttpMethod, ctx.Request.Url.AbsolutePath);
                    res.StatusCode = 401;
                    res.AddHeader("WWW-Authenticate", "Basic realm=\"Enterprise Manager\"");
                    body = "";
                }
                else
                {
                    try
                    {
                        body = Envelope(Handle(new StreamReader(ctx.Request.InputStream).ReadToEnd()));
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("fault: {0}", e.Message);
                        res.StatusCode = 500;
                        body = Envelope("<SOAP-ENV:Fault><faultcode>SOAP-ENV:Server</faultcode><faultstring>"
                            + System.Security.SecurityElement.Escape(e.Message) + "</faultstring></SOAP-ENV:Fault>");
                    }
                    res.ContentType = "text/xml; charset=utf-8";
                }
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                res.ContentLength64 = bytes.Length;
                res.OutputStream.Write(bytes, 0, bytes.Length);
                res.Close();
            }
        }

        // 要求の RPC 要素を読み、呼び出しを処理して応答の Body の中身を返す
        static string Handle(string request)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(request);
            XmlElement body = (XmlElement)doc.DocumentElement.GetElementsByTagName("Body", SoapEnv)[0];
            XmlElement call = FirstElement(body);
            if (call == null || call.NamespaceURI != Ns)
            {
                throw new Exception("no LocalLB/NodeAddress call in the request");
            }
            string[] addrs = Param(body, call, "node_addresses");
            StringBuilder sb = new StringBuilder();
            switch (call.LocalName)
            {
                case "set_session_enabled_state":
                    string[] states = Param(body, call, "states");
                    for (int i = 0; i < addrs.Length; i++)
                    {
                        Get(addrs[i]).Enabled = states[i] == "STATE_ENABLED";
                    }
                    Console.WriteLine("set_session_enabled_state node_addresses=[{0}] states=[{1}]",
                        string.Join(",", addrs), string.Join(",", states));
                    break;
                case "set_ratio":
                    string[] ratios = Param(body, call, "ratios");
                    for (int i = 0; i < addrs.Length; i++)
                    {
                        Get(addrs[i]).Ratio = long.Parse(ratios[i]);
                    }
                    Console.WriteLine("set_ratio node_addresses=[{0}] ratios=[{1}]",
                        string.Join(",", addrs), string.Join(",", ratios));
                    break;
                case "get_statistics":
                    List<string> current = new List<string>();
                    // The NodeAddressStatistics answer carries only the statistics array here,
                    // while the imitated interface's structure also has a time_stamp field.
                    sb.AppendFormat("<return xsi:type=\"iControl:LocalLB.NodeAddress.NodeAddressStatistics\">"
                        + "<statistics xsi:type=\"SOAP-ENC:Array\" SOAP-ENC:arrayType=\"iControl:LocalLB.NodeAddress.NodeAddressStatisticEntry[{0}]\">",
                        addrs.Length);
                    foreach (string addr in addrs)
                    {
                        Node node = Get(addr);
                        current.Add(node.Connections.ToString());
                        sb.AppendFormat("<item><node_address xsi:type=\"xsd:string\">{0}</node_address>"
                            + "<statistics xsi:type=\"SOAP-ENC:Array\" SOAP-ENC:arrayType=\"iControl:Common.Statistic[{1}]\">",
                            System.Security.SecurityElement.Escape(addr), StatNames.Length);
                        for (int i = 0; i < StatNames.Length; i++)
                        {
                            // 通過する通信はないので、現在の接続数以外は 0
                            long v = i == 4 ? node.Connections : 0;
                            sb.AppendFormat("<item><type xsi:type=\"iControl:Common.StatisticType\">{0}</type>"
                                + "<value xsi:type=\"iControl:Common.ULong64\"><high xsi:type=\"xsd:long\">{1}</high>"
                                + "<low xsi:type=\"xsd:long\">{2}</low></value></item>",
                                StatNames[i], v >> 32, v & 0xffffffffL);
                        }
                        sb.Append("</statistics></item>");
                        if (!node.Enabled && node.Connections > 0)
                        {
                            node.Connections--;
                        }
                    }
                    sb.Append("</statistics></return>");
                    Console.WriteLine("get_statistics node_addresses=[{0}] current_connections=[{1}]",
                        string.Join(",", addrs), string.Join(",", current.ToArray()));
                    break;
                // Only three methods are answered, and any other NodeAddress call, including the
                // getters the imitated interface also offers, becomes a SOAP fault with HTTP 500.
                default:
                    throw new Exception("unknown method " + call.LocalName);
            }
            return "<m:" + call.LocalName + "Response xmlns:m=\"" + Ns + "\">" + sb + "</m:" + call.LocalName + "Response>";
        }

        static Node Get(string addr)
        {
            Node node;
            if (!nodes.TryGetValue(addr, out node))
            {
                node = new Node { Connections = connections };
                nodes[addr] = node;
            }
            return node;
        }

        // パラメータの値 (配列は項目ごと)。href="#id" の多重参照は Body 内の id 要素をたどる
        static string[] Param(XmlElement body, XmlElement call, string name)
        {
            XmlElement p = null;
            foreach (XmlNode n in call.ChildNodes)
            {
                if (n is XmlElement && n.LocalName == name) { p = (XmlElement)n; }
            }
            if (p == null)
            {
                throw new Exception("missing parameter " + name);
            }
            string href = p.GetAttribute("href");
            if (href.StartsWith("#"))
            {
                foreach (XmlNode n in body.ChildNodes)
                {
                    if (n is XmlElement && ((XmlElement)n).GetAttribute("id") == href.Substring(1)) { p = (XmlElement)n; }
                }
            }
            List<string> values = new List<string>();
            foreach (XmlNode n in p.ChildNodes)
            {
                if (n is XmlElement) { values.Add(n.InnerText.Trim()); }
            }
            return values.ToArray();
        }

        static XmlElement FirstElement(XmlElement parent)
        {
            foreach (XmlNode n in parent.ChildNodes)
            {
                if (n is XmlElement) { return (XmlElement)n; }
            }
            return null;
        }

        static string Envelope(string content)
        {
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>"
                + "<SOAP-ENV:Envelope xmlns:SOAP-ENV=\"" + SoapEnv + "\""
                + " xmlns:SOAP-ENC=\"http://schemas.xmlsoap.org/soap/encoding/\""
                + " xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\""
                + " xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\""
                + " xmlns:iControl=\"urn:iControl\""
                + " SOAP-ENV:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\">"
                + "<SOAP-ENV:Body>" + content + "</SOAP-ENV:Body></SOAP-ENV:Envelope>";
        }
    }
}
