/*
 * Page navigation control. Initialize takes a 1-based current page and a total, and UpdateView
 * shows or hides the buttons and page label. Button clicks step the page, report it through the
 * callbacks and refresh the view.
 */
using UnityEngine;

public class PagerItem : MonoBehaviour {

	public UIButton nextPageButton;
	public UIButton prevPageButton;
	public UILabel pageLabel;
	public System.Action<int> onPrevPage;
	public System.Action<int> onNextPage;

	private int currentPage;
	private int totalPage;

	void Awake ()
	{
		// Shows a placeholder until Initialize supplies real numbers.
		this.pageLabel.text = Localization.Format("Common.Pager.PageText", "-", "-");
	}

	public void Initialize(int currentPage, int totalPage)
	{
		this.currentPage = currentPage;
		this.totalPage = totalPage;
		UpdateView();
	}

	private void UpdateView()
	{
		//ボタン有効・無効の設定
		if (currentPage <= 1){
			prevPageButton.gameObject.SetActive(false);
		}else{
			prevPageButton.gameObject.SetActive(true);
		}

		// For example, page 1 of 3 hides prev and shows next, while page 3 of 3 hides next.
		if (currentPage >= totalPage){
			nextPageButton.gameObject.SetActive(false);
		}else{
			nextPageButton.gameObject.SetActive(true);
		}

		// アイテムがなければ「1/1」表示しない
		if (totalPage == 0){
			pageLabel.gameObject.SetActive(false);
		}else{
			pageLabel.gameObject.SetActive(true);
			pageLabel.text = Localization.Format("Common.Pager.PageText", currentPage, totalPage);
		}
	}

	/**
	 * <summary>前ページビューを更新します。</summary>
	 * <remarks>更新時、事前にprefabを削除して、ページ情報更新後再度作成しなおしてください。</remarks>
	 */
	public void OnPrevPageButtonClicked()
	{
		// The page changes before the callback, so onPrevPage and onNextPage receive the new page
		// number.
		this.currentPage--;
		onPrevPage(this.currentPage);
		UpdateView();
	}

	/**
	 * <summary>次ページビューを更新します。</summary>
	 * <remarks>更新時、事前にprefabを削除して、ページ情報更新後再度作成しなおしてください。</remarks>
	 */
	public void OnNextPageButtonClicked()
	{
		this.currentPage++;
		onNextPage(this.currentPage);
		UpdateView();
	}

	public void SetButtonEnable(bool flag)
	{
		// Changes interactivity only; visibility stays as UpdateView set it.
		nextPageButton.isEnabled = flag;
		prevPageButton.isEnabled = flag;
	}
}
