using System;

using Caltetix.HA.MidBase.Core;

namespace Caltetix.HA.MidBase.Provider
{
    /// <summary>
    /// 全Providerクラスの基本継承クラス
    /// 
    /// [使い方]
    /// ・各プロバイダでコンストラクタ、Loadメソッド、Unloadメソッドを定義することができる。
    /// 
    /// [注意]
    /// ・プロバイダのインスタンスはプラグインフレームにより自動的に生成される。プロバイダでコンストラクタが必要な場合はパブリックコンストラクタを定義しなければならない。
    /// </summary>
    public abstract class ProviderBase : IProvider, IModule
    {
        /// <summary>
        /// [プロパティ(Interface)] 名前
        /// </summary>
        public virtual string Name
        {
            get
            {
                // Defaults to the concrete class name; override to set a stable display name.
                return GetType().Name;
            }
        }

        /// <summary>
        /// [プロパティ(Interface)] バージョン
        /// </summary>
        public virtual Version Version
        {
            get
            {
                // Defaults to the version of the assembly that defines the concrete provider, not
                // this base class.
                return GetType().Assembly.GetName().Version;
            }
        }
        
        /// <summary>
        /// [メソッド(Interface)] ロード
        /// </summary>
        /// <returns></returns>
        public virtual bool Load()
        {
            // Default reports a successful load; override for setup that can fail.
            return true;
        }

        /// <summary>
        /// [メソッド(Interface)] アンロード
        /// </summary>
        /// <returns></returns>
        public virtual bool Unload()
        {
            // Default reports a successful unload; override to release resources.
            return true;
        }
    }
}
