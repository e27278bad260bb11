/*
 * Reveals lucky bag draw results one at a time in a cut-in animation. When the window disappears,
 * it passes each won costume to IngameController.ObtainCostumeWithHomingIcon. Initialize stores
 * the results, builds the full result list behind the cut-in, and starts a coroutine that loads
 * one thumbnail per result, in order, while the UI is locked. Each tap shows the first result,
 * asks the animator to hide the current one, or skips to the end. The animator's state callback
 * swaps in the next result when Hide gives way to Showing, and showedCount counts the results
 * shown so far.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CutinLuckyBagWindow : WindowUI
{
    [SerializeField] AnimatorEventHandler cutinEvtHandler;
    [SerializeField] Animator cutinAnimator;
    [SerializeField] GameObject closeButton;
    [SerializeField] UIButton skipButton;
    [SerializeField] UIButton tapButton;
    [SerializeField] UI2DSpriteLoader luckyBagIcon;
    [SerializeField] UI2DSprite iconSprite;
    [SerializeField] UILabel nameLabel;
    [SerializeField] UIScrollView scrollView;
    [SerializeField] Transform itemParent;
    [SerializeField] Prefab resultItemPrefab;

    [SerializeField] float iconSpace;
    [SerializeField] float iconScale;

    [SerializeField] GameObject maleIcon;
    [SerializeField] GameObject femaleIcon;

    [SerializeField] string luckyBagLowTapSe;
    [SerializeField] string luckyBagHiTapSe;
    [SerializeField] string luckyBagAllResultSe;

    /// <summary>
    /// Draw results in display order; an index here matches the same index in iconSpriteCache and
    /// in showedCount.
    /// </summary>
    private List<Model.LuckyBagResultModel> results;
    private int crystal;
    /// <summary>
    /// Thumbnails are appended in the same order as results because LoadIconSprite waits for each
    /// load before starting the next one.
    /// </summary>
    private List<Sprite> iconSpriteCache;

    /// <summary>
    /// Number of results already put into the cut-in, which is also the index of the next one to
    /// show; results.Count means every result has been seen.
    /// </summary>
    private int showedCount;

    /// <summary>
    /// True while the animator is in any state but Shown or Skip; taps that would advance are
    /// ignored meanwhile.
    /// </summary>
    private bool isCutinAnimating;

    public void Initialize(List<Model.LuckyBagResultModel> results, int crystal, string luckyBagImagePath)
    {
        this.results = results;
        this.crystal = crystal;

        closeButton.SetActive(false);
        iconSpriteCache = new List<Sprite>();

        skipButton.isEnabled = false;
        luckyBagIcon.Load(luckyBagImagePath);
        showedCount = 0;

        // Must be hooked before the first tap, because the Hide-to-Showing transition is what
        // brings in every result after the first.
        cutinEvtHandler.OnStateChanged = OnAnimationStateChanged;

        CreateResultViewContents();

        StartCoroutine(LoadIconSprite());
    }

    void CreateResultViewContents()
    {
        foreach (var result in results)
        {
            var item = resultItemPrefab.InstantiateTo<LuckyBagResultItem>(itemParent);
            item.Initialize(result);
        }

        scrollView.ResetPosition();
    }

    IEnumerator LoadIconSprite()
    {
        SingletonBehaviour<UIManager>.Instance.Lock(UIManager.LockType.Normal);
        // Taps stay off until every thumbnail is cached, since ChangeResultView reads
        // iconSpriteCache by result index.
        tapButton.isEnabled = false;

        foreach (var result in results)
        {
            bool isLoading = true;

            Action<Sprite> callback =
                (sprite) =>
                {
                    iconSpriteCache.Add(sprite);
                    isLoading = false;
                };

            SingletonBehaviour<AssetManager>.Instance.Get<Sprite>(result.MstCostume.ThumbnailPath(result.MstCostumeColor), callback);

            // Waiting frame by frame for this callback before requesting the next sprite keeps the
            // cache order equal to the result order.
            while (isLoading)
            {
                yield return null;
            }
        }

        tapButton.isEnabled = true;
        SingletonBehaviour<UIManager>.Instance.Unlock();
    }

    public void OnTap()
    {
        // With three results, the first tap shows result 0. The second and third taps each hide
        // the current result so results 1 and 2 appear. The fourth tap, with showedCount at 3,
        // skips to the end.
        if (showedCount == 0)
        {
            OpenFristResult();
        }
        else
        {
            OpenNextResult();
        }
    }

    void OpenFristResult()
    {
        ChangeResultView(showedCount);
        skipButton.isEnabled = true;
        cutinAnimator.SetTrigger("show");

        PlayTapSound();
    }

    void OpenNextResult()
    {
        if (isCutinAnimating) return;

        // 最後まで開けたか判定
        if (showedCount == results.Count) 
        {
            OnSkipAllResult();
        }
        else
        {
            // The next result is not set here; OnAnimationStateChanged sets it when the animator
            // moves from Hide to Showing.
            cutinAnimator.SetTrigger("hide");
            PlayTapSound();
        }
    }

    void ChangeResultView(int resultIndex)
    {
        nameLabel.text = results[resultIndex].MstCostume.Name;
        maleIcon.SetActive(results[resultIndex].MstCostume.Gender == AvatarModel.Gender.Male);
        femaleIcon.SetActive(results[resultIndex].MstCostume.Gender == AvatarModel.Gender.Female);
        iconSprite.sprite2D = iconSpriteCache[resultIndex];
        showedCount++;
    }

    public void OnSkipAllResult()
    {
        cutinAnimator.SetTrigger("skip");
        // Marking every result as shown sends any later tap straight back here.
        showedCount = results.Count;

        PlayAllResultSound();
    }

    void OnAnimationStateChanged(AnimatorStateInfo oldState, AnimatorStateInfo currentState)
    {
        // アニメーション中か判定
        isCutinAnimating = !(currentState.IsName("Shown") || currentState.IsName("Skip"));

        // Reaching Skip ends the sequence, so the close button replaces the skip button.
        if (currentState.IsName("Skip"))
        {
            closeButton.SetActive(true);
            skipButton.gameObject.SetActive(false);
        }

        // 抽選結果表示(大アイテム表示完了時)
        if (oldState.IsName("Hide") && currentState.IsName("Showing"))
        {
            ChangeResultView(showedCount);
        }
    }

    protected override void OnDisappear()
    {
        base.OnDisappear();

        var camera = SingletonBehaviour<UIManager>.Instance.Camera;
        var screenHalfSize = 0.5f * new Vector2(camera.pixelWidth, camera.pixelHeight);
        var posOffsetX = 2.5f * iconSpace;
        // Icons are placed five per row around the screen centre, at x = centre + (i % 5 - 2.5) *
        // iconSpace and y = centre + (i / 5) * iconSpace. For i = 7, that is half a space left of
        // centre and one space above it.
        for (int i = 0; i < results.Count; i++)
        {
            var spaceX = (i % 5 / 1) * iconSpace;
            var spaceY = (i / 5 / 1) * iconSpace;


            Vector3 screenPosition = screenHalfSize;
            screenPosition += new Vector3(spaceX, spaceY);
            screenPosition.x -= posOffsetX;

            var worldPosition = camera.ScreenToWorldPoint(screenPosition);

            var result = results[i];
            
            var homingIcon = IngameController.Instance.ObtainCostumeWithHomingIcon(result.MstCostume, result.MstCostumeColor, 1, worldPosition);
            homingIcon.transform.localScale *= iconScale;
        }
    }

    void PlayTapSound()
    {
        // A price of 100 picks the high sound and 99 the low one; an empty sound name plays
        // nothing.
        if (crystal >= 100)
        {
            // 高額SE
            if (!string.IsNullOrEmpty(luckyBagHiTapSe))
            {
                SingletonBehaviour<SoundManager>.Instance.PlaySound(this.luckyBagHiTapSe, 0);
            }
        }
        else
        {
            // 低額SE
            if (!string.IsNullOrEmpty(luckyBagLowTapSe))
            {
                SingletonBehaviour<SoundManager>.Instance.PlaySound(this.luckyBagLowTapSe, 0);
            }
        }
    }

    void PlayAllResultSound()
    {
        // 結果全部みせた時のSE
        if (!string.IsNullOrEmpty(luckyBagAllResultSe))
        {
            SingletonBehaviour<SoundManager>.Instance.PlaySound(this.luckyBagAllResultSe, 0);
        }
    }
}
