// Stands in for PlatformSupport.Collections.ObjectModel.ObservableDictionary (bundled with BestHTTP): the dictionary a socket's query is read from.
using System.Collections.Generic;

namespace PlatformSupport.Collections.ObjectModel
{
	public class ObservableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
	{
		public ObservableDictionary(IDictionary<TKey, TValue> dictionary) : base(dictionary)
		{
		}
	}
}
