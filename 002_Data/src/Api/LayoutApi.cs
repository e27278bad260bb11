/*
 * Reads and edits numbered layouts through /api/layouts, with most calls picking a layout by its
 * layout_number field. Save and ReBuild serialize their position and stock lists to JSON with
 * Newtonsoft and send each list as a single string field. Calls that return a layout resolve to
 * Data.Layout; rename, copy and activate resolve to Unit.
 */
using Data;
using UniPromise;
using UniRx;
using UnityEngine;
using Newtonsoft.Json;

namespace Api
{
    public class LayoutApi : ServerApi
    {
        readonly static string path = "/api/layouts";

        public LayoutApi()
        {
        }

        public static Promise<System.Collections.Generic.List<Data.Layout>> Index()
        {
            return Get<System.Collections.Generic.List<Data.Layout>>(path);
        }

        public static Promise<Unit> ChangeName(int layoutNumber, string name)
        {
            var param = new WWWForm();
            param.AddField("layout_number", layoutNumber);
            param.AddField("name", name);
            return Patch(path + "/change_name", param).AsUnit();
        }

        public static Promise<Data.Layout> Detail(int layoutNumber)
        {
            var param = new WWWForm();
            param.AddField("layout_number", layoutNumber);
            return Get<Data.Layout>(path + "/detail", param);
        }

        public static Promise<Data.Layout> Save(int layoutNumber, System.Collections.Generic.List<LayoutPosition> positions, System.Collections.Generic.List<LayoutStock> stocks)
        {
            var param = new WWWForm();
            param.AddField("layout_number", layoutNumber);
            // Each list becomes one JSON string field, so the server receives positions and stocks
            // as whole arrays rather than as repeated form fields.
            param.AddField("positions", JsonConvert.SerializeObject(positions));
            param.AddField("stocks", JsonConvert.SerializeObject(stocks));
            return Patch<Data.Layout>(path + "/save", param);
        }

        public static Promise<UniRx.Unit> Copy(int from, int to)
        {
            var param = new WWWForm();
            // The parameters map in reverse order of the field lines: to becomes
            // dest_layout_number and from becomes src_layout_number, so Copy(1, 2) copies layout 1
            // into layout 2.
            param.AddField("dest_layout_number", to);
            param.AddField("src_layout_number", from);
            return Patch(path + "/copy", param).AsUnit();
        }

        public static Promise<UniRx.Unit> Activate(int layoutNumber)
        {
            var param = new WWWForm();
            param.AddField("layout_number", layoutNumber);
            return Patch(path + "/activate", param).AsUnit();
        }

        public static Promise<Data.Layout> Expand(int layoutNumber)
        {
            var param = new WWWForm();
            param.AddField("layout_number", layoutNumber);
            return Post<Data.Layout>(path + "/expand", param);
        }

        public static Promise<Data.Layout> ReBuild(int layoutNumber, System.Collections.Generic.List<LayoutPosition> positions)
        {
            var param = new WWWForm();
            param.AddField("layout_number", layoutNumber);
            param.AddField("positions", JsonConvert.SerializeObject(positions));
            // Unlike Save, this sends its serialized positions with a GET request and sends no
            // stocks.
            return Get<Data.Layout>(path + "/rebuild", param);
        }
    }
}
