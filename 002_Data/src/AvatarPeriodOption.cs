/// <summary>
/// 委任期間の選択肢データ
/// </summary>
public class AvatarPeriodOption
{
    /// <summary>
    /// サーバから渡される委任期間ID
    /// </summary>
    public int id;
    /// <summary>
    /// 委任期間(単位はday)
    /// </summary>
    public int period;
    /// <summary>
    /// クリスタル数
    /// </summary>
    public int needCrystal;
    /// <summary>
    /// 有効なオプションか否かのフラグ
    /// </summary>
    public bool isEnabled;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="id">サーバから渡される委任期間ID</param>
    /// <param name="period">委任期間(単位はday)</param>
    /// <param name="needCrystal">クリスタル数</param>
    /// <param name="isEnabled">有効なオプションか否か</param>
    public AvatarPeriodOption(int id, int period, int needCrystal, bool isEnabled = true)
    {
        // isEnabled defaults to true, so options are selectable unless the caller says otherwise.
        this.id = id;
        this.period = period;
        this.needCrystal = needCrystal;
        this.isEnabled = isEnabled;
    }
}
