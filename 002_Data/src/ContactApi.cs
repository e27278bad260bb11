/*
 * Fetches the contact record with a GET and maps the reply to its code string with Select.
 */
using UniPromise;
using UnityEngine;

public class ContactApi : ServerApi
{
    static readonly string path = "/api/contacts";

    // GET /api/contacts
    public static Promise<string> GetCode()
    {
        return Get<Data.Contact>(path).Select(d => d.code);
    }
}
