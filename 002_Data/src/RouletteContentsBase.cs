using UnityEngine;
using UniRx;

/// <summary>
/// ルーレット中身基底
/// </summary>
public abstract class RouletteContentsBase : MonoBehaviour
{
    /// <summary>
    /// 初期化
    /// </summary>
    public virtual void Initialize(OprRoulette roulette)
    {
        // Subclasses must call this base first, because they read oprRoulette right after it.
        oprRoulette = roulette;
    }

    /// <summary>
    /// ビューの更新
    /// </summary>
    public abstract void UpdateView();

    /// <summary>
    /// ゲーム開始確認
    /// </summary>
    public abstract UniPromise.Promise<Unit> ConfirmPlay(bool multiple);

    /// <summary>
    /// 参加費回収
    /// </summary>
    /// <param name="fee">参加費</param>
    /// <param name="worldWheelPos">ワールド座標ホイールの位置</param>
    public abstract void ConsumeFee(int fee, Vector3 worldWheelPos);

    /// <summary>
    /// ウィンドウが変わったとき
    /// </summary>
    public virtual void OnDisappear()
    {

    }

	/// <summary>
	/// Playボタンクリック時
	/// </summary>
	public virtual void OnPlayClicked()
	{
	}

	/// <summary>
	/// Playボタンを長押しし始めたときなど
	/// </summary>
	/// <param name="isPressed"></param>
	public virtual void OnPlayPress( bool isPressed )
	{
	}
    
    /// <summary>アプリケーション状態が変わった</summary>
    /// <param name="state">アプリケーション状態</param>
    public virtual void OnApplicationPause(bool state)
	{

	}

    /// <summary>
    /// ルーレット開始したときに競合するUIが飛んできたとき
    /// </summary>
    public virtual void OnConflict()
    {

    }

    /// <summary>
    /// Set only by Initialize, so it is null until Initialize runs.
    /// </summary>
    protected OprRoulette oprRoulette;
}
