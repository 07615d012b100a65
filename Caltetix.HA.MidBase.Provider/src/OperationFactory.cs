/*
 * Collects operations from provider plugins: the provider list is loaded once from ModuleManager
 * and cached in a static field, and each creation method walks it, asks every provider that
 * implements the requested factory interface to build an operation through the given delegate, and
 * returns the results as a list, an array or the first entry. Providers that do not implement the
 * factory, and factories that return null, contribute nothing.
 */
using System.Collections.Generic;

using Caltetix.HA.MidBase.Core;

namespace Caltetix.HA.MidBase.Provider
{
    /// <summary>
    /// 全OperationFactoryのBaseクラス
    /// </summary>
    public abstract class OperationFactory
    {
        /// <summary>
        /// Provider動的読込プラグイン呼び出しデリゲート
        /// </summary>
        /// <typeparam name="TFactory"></typeparam>
        /// <typeparam name="TOperation"></typeparam>
        /// <param name="factory"></param>
        /// <returns></returns>
        protected delegate TOperation CreateManagerlessOperationDelegate<TFactory, TOperation>(TFactory factory);

        /// <summary>
        /// プロバイダプラグイン リスト
        /// </summary>
        protected static List<IProvider> providerList;

        /// <summary>
        /// プロバイダプラグイン リスト取得
        /// </summary>
        protected static List<IProvider> ProviderList
        {
            get
            {
                // Loaded on first access and shared by all subclasses; the list is built once, so
                // modules registered afterwards are not included unless providerList is reset.
                if (providerList == null)
                {
                    providerList =
                        new List<IProvider>(ModuleManager.Instance.GetModules<IProvider>());
                }

                return providerList;
            }
        }

        /// <summary>
        /// [メソッド] プラグイン経由でのオブジェクト生成(配列返し)
        /// </summary>
        /// <typeparam name="TFactory"></typeparam>
        /// <typeparam name="TOperation"></typeparam>
        /// <param name="createOperation"></param>
        /// <returns></returns>
        protected static TOperation[] CreateOperations<TFactory, TOperation>(CreateManagerlessOperationDelegate<TFactory, TOperation> createOperation)
            where TFactory : class, IOperationFactory
            where TOperation : class, IOperation
        {
            // Returns an empty array, not null, when no provider yields an operation.
            return CreateOperationList<TFactory, TOperation>(createOperation).ToArray();
        }

        /// <summary>
        /// [メソッド] プラグイン経由でのオブジェクト生成(1個目を返す)
        /// </summary>
        /// <typeparam name="TFactory"></typeparam>
        /// <typeparam name="TOperation"></typeparam>
        /// <param name="createOperation"></param>
        /// <returns></returns>
        protected static TOperation CreateOperation<TFactory, TOperation>(CreateManagerlessOperationDelegate<TFactory, TOperation> createOperation)
            where TFactory : class, IOperationFactory
            where TOperation : class, IOperation
        {
            var operations = CreateOperationList<TFactory, TOperation>(createOperation);
            // The first entry follows provider list order; null when no provider produced an
            // operation.
            return operations.Count > 0 ? operations[0] : null;
        }

        /// <summary>
        /// [メソッド] プラグイン経由でのオブジェクト生成(生成したオブジェクトのリストを返す)
        /// </summary>
        /// <typeparam name="TFactory"></typeparam>
        /// <typeparam name="TOperation"></typeparam>
        /// <param name="createOperation"></param>
        /// <returns></returns>
        protected static List<TOperation> CreateOperationList<TFactory, TOperation>(CreateManagerlessOperationDelegate<TFactory, TOperation> createOperation)
            where TFactory : class, IOperationFactory
            where TOperation : class, IOperation
        {
            var list = new List<TOperation>();
            foreach (IProvider provider in ProviderList)
            {
                // as yields null for providers that do not implement TFactory, which are skipped.
                // For example, with three providers where two implement TFactory and one of those
                // returns null, the list holds one operation.
                var factory = provider as TFactory;
                if (factory != null)
                {
                    var operation = createOperation(factory);
                    if (operation != null)
                    {
                        list.Add(operation);
                    }
                }
            }
            return list;
        }
    }
}
