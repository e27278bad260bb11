/*
 * Fetches one page of balloon rankings with BalloonRankingModel.Index, showing a loading icon and
 * locking the UI during the request. It then rebuilds the grid rows and wires the pager so it
 * loads further pages. Both the success and the failure callbacks unlock the UI, remove the icon
 * and call UpdateView. The self-ranking request also scrolls to the user's own row.
 */
using System.Linq;
using UnityEngine;

public class BalloonRankingView : BaseUI {

    [SerializeField]
    PagerItem pager;
    [SerializeField]
    Prefab itemPrefab;
    [SerializeField]
    GameObject loadingIconPos;
    [SerializeField]
    UIGrid grid;
    [SerializeField]
    UILabel totalingLabel;
    [SerializeField]
    UIScrollView scrollView;

    BalloonRankingModel.Page currentPageData;
    ConfirmWindow rankConfirmWindow;

    /// <summary>
    /// 初期化します
    /// </summary>
	public void Initialize() {
        LoadRankings();
	}

    void UpdateView(bool isSelfRanking) {
        totalingLabel.gameObject.SetActive (false);
        // A page with no rankings shows only the totaling label and leaves the existing rows and
        // the pager as they are.
        if (currentPageData.rankings == null) {
            totalingLabel.gameObject.SetActive (true);
            return;
        }

        //削除
        Util.DeleteAllChildren (grid.transform);

        //ミニ猫員詳細作成
        BalloonRankingListItem selfRankingItem = null;
        var rankings = currentPageData.rankings;
        for (int i = 0; i < rankings.Count; i++) {
            var item = Util.InstantiateTo<BalloonRankingListItem> (grid.gameObject, itemPrefab);
            // Zero-pads the rank to seven digits, so rank 42 becomes "item0000042" and the names
            // order the same way as the ranks.
            item.gameObject.name = string.Format ("item{0:0000000}", rankings [i].rankNum);
            item.Initialize (rankings [i]);
            // If several rows match the user, the last one is kept.
            if (Game.User.Id == rankings [i].player.id) {
                selfRankingItem = item;
            }
        }
        // The grid is repositioned and the scroll reset before the move, so the offset is measured
        // from the top of the list.
        grid.Reposition ();
        scrollView.ResetPosition ();

        if (isSelfRanking && selfRankingItem != null) {
            // Shifts the view by the negated local position of the user's row to bring that row to
            // the view origin.
            scrollView.MoveRelative (-selfRankingItem.transform.localPosition);
        }

        //ページ
        SetupPager ();
    }

    void LoadRankings(int? pageNum = null, int? userId = null, bool isSelfRanking = false) {
        LoadingIcon.InstantiateTo (loadingIconPos);
        UIManager.Instance.Lock (UIManager.LockType.Transparent);
        BalloonRankingModel.Index (pageNum, userId, (page) => {
            UIManager.Instance.Unlock ();

            currentPageData = page;
            Util.DeleteAllChildren (loadingIconPos.transform);
            UpdateView (isSelfRanking);
        }, (message) => {
            UIManager.Instance.Unlock ();
            // Shows an error dialog only for self-ranking requests, and only while no earlier
            // dialog from this view is still open.
            if (isSelfRanking && rankConfirmWindow == null) {
                rankConfirmWindow = ConfirmWindow.GenerateOK (message);
            }

            Util.DeleteAllChildren (loadingIconPos.transform);
            UpdateView (isSelfRanking);
        });
    }

    //自分のランキングへ戻るボタン
    public void OnGotToSelfRanking() {
        LoadRankings (userId: Game.User.Id, isSelfRanking: true);
    }

    //ページング
    void SetupPager() {
        pager.Initialize (currentPageData.current, currentPageData.max);
        // One handler serves both next and previous, because the pager passes in the target page
        // number.
        var onClick = new System.Action<int> ((pageNum) => {
            LoadRankings (pageNum: pageNum);
        });
        pager.onNextPage = onClick;
        pager.onPrevPage = onClick;
    }
}
