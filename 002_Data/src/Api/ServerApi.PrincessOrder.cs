/*
 * Drives the princess order on one base path. Create posts to it, and Activate, Recover, Reward,
 * Complete and Vend each patch a sub-path with no form. Complete patches /deliver and Vend patches
 * /alchemize, so those method names differ from their endpoints.
 */
using UnityEngine;
using UniRx;
using UniPromise;
using Data;

namespace Api
{
	public class PrincessOrderApi : ServerApi
	{
		static readonly string basePath = "/api/princess_order";

		public static Promise<PrincessOrder> Create()
		{
			return Post<PrincessOrder>(basePath);
		}

		public static Promise<Unit> Activate()
		{
			return Patch(basePath + "/activate").AsUnit();
		}

		public static Promise<PrincessOrder> Recover()
		{
			return Patch<PrincessOrder>(basePath + "/recover");
		}

		public static Promise<PrincessOrderReward> Reward()
		{
			return Patch<PrincessOrderReward>(basePath + "/reward");
		}

		public static Promise<PrincessOrder> Complete()
		{
			return Patch<PrincessOrder>(basePath + "/deliver");
		}

		public static Promise<PrincessOrder> Vend()
		{
			return Patch<PrincessOrder>(basePath + "/alchemize");
		}
	}
}
