/*
 * Asks the server to skip the tutorial with a bodiless POST and discards the reply.
 */
using UniRx;
using UniPromise;

namespace Api
{
    public class DebugApi : ServerApi
    {
        // POST /api/debug/skip_tutorial
        public static Promise<Unit> SkipTutorial()
        {
            return Post("/api/debug/skip_tutorial").AsUnit();
        }

    }
}
