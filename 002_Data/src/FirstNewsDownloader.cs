/*
 * Downloads the first batch of news-like data: announcements, flushed pooling points, fiancé
 * avatars and NPC spouse schedules. The four tags are handed to the BulkDownloader base in the
 * constructor. Each method starts its own api call and passes that promise, with its matching tag,
 * to AddToProgress, whose promise it returns.
 */
using System.Collections.Generic;
using UniRx;
using UniPromise;
using Api;

public class FirstNewsDownloader : BulkDownloader
{
    private const string announcementsTag = "Announcements";
    private const string flushPollingPointTag = "FlushPoolingPoint";
    private const string avatarFianceTag = "AvatarFiance";
    private const string npcSpouseScheduleTag = "NpcSpouseSchedule";

    /// <summary>
    /// Each tag here matches exactly one download method below, and the whole array goes to the
    /// base constructor together with presetTotal.
    /// </summary>
    static readonly string[] tags = new[] {
            announcementsTag,
            flushPollingPointTag,
            avatarFianceTag,
            npcSpouseScheduleTag
        };

    public FirstNewsDownloader(int presetTotal) : base(presetTotal, tags) { }

    public Promise<List<AnnouncementModel>> Annoucements()
    {
        return AddToProgress(AnnouncementApi.Index(), announcementsTag);
    }

    public Promise<Model.PoolingPoint> FlushPoolingPoint()
    {
        // The raw flush reply is wrapped into a Model.PoolingPoint before being tracked, so
        // callers receive the model.
        return AddToProgress(UserApi.FlushPoolingPoint().Select(d => new Model.PoolingPoint(d)), flushPollingPointTag);
    }

    public Promise<FianceAvatarModel[]> FianceAvatars()
    {
        return AddToProgress(AvatarFianceApi.Index(), avatarFianceTag);
    }

    public Promise<List<NpcSpouseScheduleModel>> NpcSpouseSchedules()
    {
        // Unlike its siblings, this data comes from a model-level loader and not from an Api
        // class.
        return AddToProgress(NpcSpouseScheduleModel.CurrentSelections(), npcSpouseScheduleTag);
    }
}
