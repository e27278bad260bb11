/*
 * Time window and help link for the newcomer event, open from startAt to endAt inclusive.
 */
using System;

[Serializable]
public class EvtNewComer
{
    public GameTime startAt;
    public GameTime endAt;
    public string webUrl;

    public bool IsNewComer
    {
        get
        {
            var now = GameTime.Now;
            return startAt <= now && now <= endAt;
        }
    }

    public string HelpUrl
    {
        get
        {
            return webUrl;
        }
    }
}
