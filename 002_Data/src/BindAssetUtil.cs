/*
 * Looks up a key in a BindAsset, rejecting null arguments up front and rethrowing any lookup
 * failure as a new exception whose message includes the key, the optional hint and the original
 * message.
 */
using UnityEngine;

public class BindAssetUtil
{
	public static UnityEngine.Object GetAsset(BindAsset bindAsset, string key, string hint = null)
	{
		if (bindAsset == null)
		{
			throw new System.ArgumentException("bindAsset is null");
		}
		if (key == null)
		{
			throw new System.ArgumentException("key is null");
		}

		try
		{
			return bindAsset.Get(key);
		}
		catch (System.Exception e)
		{
			string error;
			if (string.IsNullOrEmpty(hint))
			{
				error = string.Format("BindAsset.Get failed. === [key]:{0} === {1}", key, e.Message);
			}
			else
			{
				error = string.Format("BindAsset.Get failed. === [key]:{0} === {1} === {2}", key, hint, e.Message);
			}
			throw new System.Exception(error);
		}
	}
}
