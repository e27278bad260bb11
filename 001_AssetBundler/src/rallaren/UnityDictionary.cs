using System;
using System.Collections.Generic;

namespace rallaren
{
  /// <summary>
  /// A key-to-value table kept as a serializable list of pairs, so it can be set up in the editor.
  /// </summary>
  [Serializable]
  public class UnityDictionary<TKey, TValue, TPair> where TPair : KeyAndValue<TKey, TValue>
  {
    public List<TPair> pairs = new List<TPair>();

    /// <summary>
    /// The value of the first pair with the key; default(TValue) when no pair has it.
    /// </summary>
    public TValue GetValue( TKey key )
    {
      var pair = pairs.Find(p => EqualityComparer<TKey>.Default.Equals(p.key, key));
      return pair != null ? pair.value : default(TValue);
    }
  }
}
