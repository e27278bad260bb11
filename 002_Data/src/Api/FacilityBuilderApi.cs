/*
 * Manages a facility's builders: it assigns avatars, calls reduce, and completes the build. Every
 * call fills the facility id into one path template with string.Format.
 */
using System.Collections.Generic;
using UniRx;
using UniPromise;
using UnityEngine;

namespace Api
{
    public class FacilityBuilderApi : ServerApi
    {
        /// <summary>
        /// The "{0}" placeholder is filled with the facility id by string.Format in every method.
        /// </summary>
        static string path = "/api/facilities/{0}/builders";

        public static Promise<Unit> CreateBuilders(FacilityModel facility, List<AvatarModel> avatars)
        {
            WWWForm payload = new WWWForm();
            foreach (var avatar in avatars)
                payload.AddField("avatar_ids[]", avatar.id.Value);

            return Post(string.Format(path, facility.id.Value), payload).AsUnit();
        }

        // POST /api/facilities/:id/builders/reduce
        public static Promise<Unit> Reduce(FacilityModel facility)
        {
            // The "/reduce" suffix is appended before Format runs. The "{0}" placeholder stays at
            // the front and still gets the id.
            return Post(string.Format(path + "/reduce", facility.id.Value), null).AsUnit();
        }

        public static Promise<Unit> Complete(FacilityModel facility)
        {
            // Complete is a PATCH with a null form, while Reduce is a POST.
            return Patch(string.Format(path + "/complete", facility.id.Value), null).AsUnit();
        }
    }
}
