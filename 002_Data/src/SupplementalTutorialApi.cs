/// <summary>
/// Reports a supplemental tutorial category as complete without giving the caller a result.
/// </summary>
public class SupplementalTutorialApi : ServerApi
{
  static readonly string path = "/api/supplemental_tutorials";

  public static void Complete(SupplementalTutorialModel.Categories category)
  {
    var param = new UnityEngine.WWWForm();
    // The category is sent as its enum int value.
    param.AddField("category", (int)category);

    // The promise from Post is discarded, so callers cannot wait on the request.
    Post(path, param);
  }
}
