/// HTTPリクエストで送るデータを定義したリソースモデルの基底クラス
public abstract class BaseModel
{
    public int? id;

    protected BaseModel()
    {
    }

    /// レコードが存在していないか
    public bool IsNew
    {
        // A record with no id has not been saved yet.
        get { return this.id == null; }
    }

    /// ID
    public int Id
    {
        // Casting a null id throws, so read Id and call EntryPoint only after IsNew is false.
        get { return (int)this.id; }
    }

    public string EntryPoint(string resourcePath, string action)
    {
        return EntryPoint(resourcePath, (int)this.id, action);
    }

    static public string EntryPoint(string resourcePath, int resourceID, string action)
    {
        // Example: "balloons", 7, "ship" give "balloons/7/ship".
        return resourcePath + "/" + resourceID + "/" + action;
    }
}
