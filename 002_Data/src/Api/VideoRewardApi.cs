/*
 * Handles the server side of a video reward. Create posts a new VideoReward, and Complete and
 * Receive patch an existing one found by its id. Complete and Receive take a VideoReward, such as
 * the one Create resolves with, and each resolves with the updated record.
 */
using UnityEngine;
using UniRx;
using UniPromise;
using ZaldeTia;
using Data;
using Model;

namespace Api
{
	public class VideoRewardApi : ServerApi
	{
		static readonly string basePath = "/api/video_rewards";

		public static Promise<VideoReward> Create()
		{
			return Post<VideoReward>(basePath);
		}
		public static Promise<VideoReward> Complete(VideoReward data)
		{
			// The format string is basePath plus "/{0}/complete". Id 3 gives
			// "/api/video_rewards/3/complete".
			return Patch<VideoReward>(string.Format(basePath + "/{0}/complete", data.id));
		}
		public static Promise<VideoReward> Receive(VideoReward data)
		{
			return Patch<VideoReward>(string.Format(basePath + "/{0}/receive", data.id));
		}
	}
}
