/*
 * Lists, receives and deletes letters under /api/letters, wrapping Data.Letter responses in
 * LetterModel.
 */
using System.Linq;
using Model;
using UniPromise;
using UnityEngine;

public class LetterApi : ServerApi
{
    readonly static string path = "/api/letters";

    public static Promise<LetterModel[]> Index()
    {
        return Get<Data.Letter[]>(path).Select(data =>
            data.Select(d => new LetterModel(d)).ToArray()
        );
    }

    public static Promise<LetterModel> Receive(LetterModel letter)
    {
        // The local path hides the static field, hence LetterApi.path; a letter with Id 5 gives
        // /api/letters/5/receive, fetched with GET.
        var path = string.Format("{0}/{1}/{2}", LetterApi.path, letter.Id, "receive");
            return Get<Data.Letter>(path).Select(d => new LetterModel(d));
    }

    public static Promise<LetterModel> Destroy(LetterModel letter)
    {
        var path = string.Format("{0}/{1}", LetterApi.path, letter.Id);
        // Resolves to the same letter that was passed in, not to anything read from the response.
        return Delete(path).Select(res => letter);
    }
}
