/*
 * Fetches the user's Modernize data with a POST that carries no form to /api/user/modernize and
 * hands the promise back unchanged.
 */
using Model;
using UniPromise;

namespace Api
{
    public class ModernizeApi : ServerApi
    {
        public ModernizeApi()
        {
        }

        public static Promise<Modernize> Load()
        {
            var loadPromise = Post<Modernize>("/api/user/modernize");
            return loadPromise;
        }
    }
}
