namespace Caltetix.HA.MidBase.Core
{
  using System;

  /// <summary>
  /// アプリケーションで共通で使用される処理を持つクラスです。
  /// </summary>
  /// <remarks>
  /// このクラスはインスタンスを生成できません。
  /// </remarks>
  internal static class Common
  {
    /// <summary>
    /// オブジェクトを検証する処理です。
    /// </summary>
    /// <param name="argument">検証するオブジェクトです。</param>
    /// <param name="name">エラーの原因のParameter Nameです。</param>
    /// <exception cref="ArgumentException">検証結果が正しくありません。</exception>
    internal static void CheckArgument(object argument, string name)
    {
      // Only null is rejected here. Any other value passes, so callers stay responsible for
      // checking types and contents before they pass an object in.
      if (argument == null)
      {
        throw new ArgumentException(string.Format(Resource.ArgumentIsNull, name));
      }
    }
  }
}
