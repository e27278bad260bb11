/*
 * Lists login bonuses and claims one by id under /api/login_bonus; the claim posts the id as
 * opr_login_bonus_id and resolves to the resulting LoginBonusHistory.
 */
using System.Collections.Generic;
using UniPromise;

namespace Api
{
    public class LoginBonusApi : ServerApi
    {
        const string path = "/api/login_bonus";

        public LoginBonusApi()
        {
        }

        public static Promise<List<LoginBonusModel>> Index()
        {
            return Get<List<LoginBonusModel>>(path);
        }

        public static Promise<LoginBonusHistory> Receive(int id)
        {
            var param = new UnityEngine.WWWForm();
            param.AddField("opr_login_bonus_id", id);
            return Post<LoginBonusHistory>(path + "/receive", param);
        }
    }
}
