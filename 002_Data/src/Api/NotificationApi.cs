/*
 * Saves notification settings with one PATCH to /api/user/notification, sending the silent-hours
 * fields followed by one extra field per list entry.
 */
using System.Collections.Generic;
using UniPromise;
using UniRx;
using UnityEngine;

namespace Api
{
    public class NotificationApi : ServerApi
    {
        public NotificationApi()
        {
        }

        readonly static string path = "/api/user";

        public static Promise<Unit> UpdateNotification(Data.Notification notification, List<Data.NotificationParam> list)
        {
            var param = new WWWForm();
            // ToString then ToLower turns a boolean into true or false rather than True or False;
            // each list entry's value is converted the same way.
            param.AddField("silent_flg", notification.silentFlg.ToString().ToLower());
            param.AddField("silent_start_hour", notification.silentStartHour.ToString());
            param.AddField("silent_end_hour", notification.silentEndHour.ToString());

            foreach (var item in list)
            {
                // Each getter is invoked here, so the value sent is whatever it returns at the
                // moment the form is built.
                param.AddField(item.key, item.getter.Invoke().ToString().ToLower());
            }

            return Patch(path + "/notification", param).AsUnit();
        }
    }
}
