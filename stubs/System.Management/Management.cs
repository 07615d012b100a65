// WMI (System.Management) のスタンドイン。
// Windows の WMI の代わりに、このマシン (/proc, /etc/os-release, DriveInfo, SCM フォルダ) から
// 問い合わせのたびに WMI のクラス名・プロパティ名・単位で値を返す。呼ばれるメンバーのみ。
// クラスごとの値は Providers.cs (WmiProvider) が作る。
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace System.Management
{
    /// <summary>WMI の状態コード (WBEM_E_*)。</summary>
    public enum ManagementStatus
    {
        NoError = 0,
        Failed = unchecked((int)0x80041001),
        NotFound = unchecked((int)0x80041002),
        InvalidParameter = unchecked((int)0x80041008),
        NotSupported = unchecked((int)0x8004100C),
        InvalidClass = unchecked((int)0x80041010),
        InvalidQuery = unchecked((int)0x80041017),
        InvalidMethod = unchecked((int)0x8004102E),
    }

    public class ManagementException : SystemException
    {
        private readonly ManagementStatus errorCode;

        public ManagementException(ManagementStatus errorCode, string message)
            : base(message)
        {
            this.errorCode = errorCode;
        }

        public ManagementStatus ErrorCode
        {
            get { return errorCode; }
        }
    }

    public class PropertyData
    {
        private readonly string name;
        private readonly object value;

        internal PropertyData(string name, object value)
        {
            this.name = name;
            this.value = value;
        }

        public string Name { get { return name; } }

        public object Value { get { return value; } }
    }

    public class PropertyDataCollection : IEnumerable
    {
        private readonly List<PropertyData> list = new List<PropertyData>();

        internal void Add(string name, object value)
        {
            list.Add(new PropertyData(name, value));
        }

        public int Count { get { return list.Count; } }

        /// <summary>WMI と同じく名前の大文字小文字は区別しない。無ければ NotFound。</summary>
        public PropertyData this[string propertyName]
        {
            get
            {
                foreach (PropertyData pd in list)
                {
                    if (String.Equals(pd.Name, propertyName, StringComparison.OrdinalIgnoreCase))
                    {
                        return pd;
                    }
                }
                throw new ManagementException(ManagementStatus.NotFound, "Not found: " + propertyName);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }
    }

    public class ManagementBaseObject : IDisposable
    {
        private PropertyDataCollection properties;

        internal ManagementBaseObject(PropertyDataCollection properties)
        {
            this.properties = properties;
        }

        /// <summary>パスで束縛されたオブジェクトは最初に参照したときに引く。</summary>
        internal virtual PropertyDataCollection Load()
        {
            return properties;
        }

        public virtual PropertyDataCollection Properties
        {
            get
            {
                if (properties == null)
                {
                    properties = Load();
                }
                return properties;
            }
        }

        public object this[string propertyName]
        {
            get { return Properties[propertyName].Value; }
        }

        public object GetPropertyValue(string propertyName)
        {
            return this[propertyName];
        }

        /// <summary>
        /// This stub's Dispose does nothing, unlike System.Management, where Dispose releases the
        /// underlying WMI object.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        private readonly string path;
        internal string ClassName;

        internal ManagementObject(string className, PropertyDataCollection properties)
            : base(properties)
        {
            ClassName = className;
        }

        /// <summary>"Win32_Service.Name='clpjra'" の形のパス (キー付き) またはクラス名。</summary>
        public ManagementObject(string path)
            : base(null)
        {
            this.path = path;
            int dot = path.IndexOf('.');
            ClassName = (dot < 0 ? path : path.Substring(0, dot)).Trim();
            int colon = ClassName.LastIndexOf(':');
            if (colon >= 0)
            {
                ClassName = ClassName.Substring(colon + 1);
            }
        }

        internal override PropertyDataCollection Load()
        {
            Match m = Regex.Match(path, @"\.(\w+)\s*=\s*(?:'([^']*)'|""([^""]*)""|(\S+))\s*$");
            if (!m.Success)
            {
                throw new ManagementException(ManagementStatus.InvalidParameter, "Invalid object path: " + path);
            }
            string key = m.Groups[1].Value;
            string value = m.Groups[2].Success ? m.Groups[2].Value
                : m.Groups[3].Success ? m.Groups[3].Value : m.Groups[4].Value;
            foreach (ManagementObject mo in WmiProvider.Instances(ClassName))
            {
                object v = mo.Properties[key].Value;
                if (v != null && String.Equals(v.ToString(), value, StringComparison.OrdinalIgnoreCase))
                {
                    return mo.Properties;
                }
            }
            throw new ManagementException(ManagementStatus.NotFound, "Not found: " + path);
        }

        /// <summary>メソッドを呼ぶ。args の出力スロットには出力パラメータのオブジェクトを書き戻す。</summary>
        public object InvokeMethod(string methodName, object[] args)
        {
            return WmiProvider.Invoke(this, methodName, args);
        }
    }

    public class ManagementClass : ManagementObject
    {
        public ManagementClass(string path)
            : base(path)
        {
        }

        internal override PropertyDataCollection Load()
        {
            return new PropertyDataCollection();
        }

        public ManagementObjectCollection GetInstances()
        {
            return new ManagementObjectCollection(WmiProvider.Instances(ClassName));
        }
    }

    public class ManagementObjectCollection : ICollection, IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> list;

        internal ManagementObjectCollection(List<ManagementObject> list)
        {
            this.list = list;
        }

        public int Count { get { return list.Count; } }

        public bool IsSynchronized { get { return false; } }

        public object SyncRoot { get { return this; } }

        public void CopyTo(Array array, int index)
        {
            ((ICollection)list).CopyTo(array, index);
        }

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }

        /// <summary>
        /// This stub's Dispose does nothing, unlike System.Management, where Dispose releases the
        /// underlying WMI enumeration.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        /// <summary>
        /// Only the query string is kept. The two-argument constructor ignores its scope, whereas
        /// System.Management runs the query in that namespace.
        /// </summary>
        private readonly string query;

        public ManagementObjectSearcher(string queryString)
        {
            query = queryString;
        }

        /// <summary>scope は名前空間 (\\.\root\cimv2)。このマシンの root\cimv2 だけを扱う。</summary>
        public ManagementObjectSearcher(string scope, string queryString)
            : this(queryString)
        {
        }

        /// <summary>"SELECT * FROM クラス名" を実行する。</summary>
        public ManagementObjectCollection Get()
        {
            // Only the exact form SELECT * FROM with a single class name is accepted. Anything
            // else, such as a WHERE clause, throws InvalidQuery in this stub, while
            // System.Management passes full WQL on to WMI.
            Match m = Regex.Match(query, @"^\s*SELECT\s+\*\s+FROM\s+(\w+)\s*$", RegexOptions.IgnoreCase);
            if (!m.Success)
            {
                throw new ManagementException(ManagementStatus.InvalidQuery, "Invalid query: " + query);
            }
            return new ManagementObjectCollection(WmiProvider.Instances(m.Groups[1].Value));
        }

        public void Dispose()
        {
        }
    }
}
