using System;

namespace rallaren
{
  /// <summary>
  /// One entry of a UnityDictionary, in a form Unity can serialize.
  /// </summary>
  [Serializable]
  public class KeyAndValue<TKey, TValue>
  {
    public TKey key;
    public TValue value;
  }
}
