/*
 * Fetches the automatic-generation data with a GET and wraps the returned Data.Ag in a Model.Ag.
 */
using UnityEngine;
using UniPromise;

namespace Api {
	public class AgApi : ServerApi {
		static readonly string path = "/api/automatic_generations";

		public static Promise<Model.Ag> Load() {
			return Get<Data.Ag> (path).Select(d => new Model.Ag (d));
		}
	}
}
