/*
 * Lets the player pick a gender, fetches head avatar candidates for it from TutorialModel and
 * shows them one at a time in headAvatarView. Confirming creates avatars for the shown candidate
 * and pushes a BrotherView onto the same navigation. Each request or avatar load starts with Lock,
 * which disables OK and Cancel and locks the UIManager. The matching Unlock runs when the avatar
 * view reports ready or the creation request completes. CandidateList keeps the fetched array and
 * a cursor, and running past its end fetches a new batch. OnOkButton reads the candidate list, so
 * Initialize or a gender button must have fetched one first.
 */
using System.Collections;
using UniRx;
using UnityEngine;

public class AvatarCreateConfirmView : BaseUI
{
    #region [Property & Field] Unity
    [SerializeField] private UIAvatarView headAvatarView;
    [SerializeField] private UIButton okButton;
    [SerializeField] private UIButton cancelButton;
    [SerializeField] private UILabel cancelLabel;
    [SerializeField] private UIButton maleButton;
    [SerializeField] private UIButton femaleButton;
    #endregion

    #region [Fields] Private
    /// <summary>
    /// Gender sent with the next candidate request; only SelectMale and SelectFemale change it.
    /// </summary>
    private AvatarModel.Gender gender;
    private CandidateList candidates;
    private BrotherView brotherView;
    #endregion

    #region [Public Methods] Unity
    public void Initialize()
    {
        this.SelectMale();
        this.HeadAvatarModelsGet();
    }

    public void OnMaleButton()
    {
        this.SelectMale();
        this.HeadAvatarModelsGet();
    }

    public void OnFemaleButton()
    {
        this.SelectFemale();
        this.HeadAvatarModelsGet();
    }

    /// <summary>
    /// Moves the cursor forward and shows that candidate. When there is no list yet, or the cursor
    /// passes the last candidate, a new batch is fetched instead of wrapping around. Example: with
    /// 3 candidates shown at index 0, two calls show indexes 1 and 2, and a third call makes Next
    /// return false and triggers a fetch.
    /// </summary>
    public void NextCandidateHead()
    {
        if (this.candidates != null && this.candidates.Next())
        {
            this.RefreshView();
        }
        else
        {
            this.HeadAvatarModelsGet();
        }
    }

    public void OnOkButton()
    {
        this.Lock();

        // The value sent is the cursor position within the current batch, not an avatar id.
        var index = this.candidates.Index;
        var userName = AvatarCreateController.Instance.userName;

        // The callback stays locked until creation succeeds, then unlocks and pushes the brother
        // screen built from the returned models; AddTo ties the subscription to this component's
        // lifetime.
        TutorialModel.CreateAvatars(index, userName)
            .Done(models =>
            {
                this.Unlock();
                this.brotherView = SingletonBehaviour<UIManager>.Instance.GenerateUI<BrotherView>("AvatarCreate_03_Brother");
                this.brotherView.Initialize(models);
                this.navigation.BaseUI.AddChild(this.brotherView);
                this.navigation.PushUI(this.brotherView);
            })
            .AddTo(this);
    }
    #endregion

    #region [Method] Private
    private void HeadAvatarModelsGet()
    {
        // The view is cleared and shows a loading icon while the request is in flight; LoadAvatar
        // releases the lock once the first candidate is ready.
        this.Lock();
        this.headAvatarView.Reset();
        this.headAvatarView.PrepareLoadingIcon();

        TutorialModel.HeadAvatarCandidates(this.gender)
            .Done(models =>
            {
                // Each fetch replaces the list, which restarts the cursor at 0.
                this.candidates = new CandidateList(models);
                this.RefreshView();
            })
            .AddTo(this);
    }

    private void RefreshView()
    {
        StartCoroutine(this.LoadAvatar());
    }

    /// <summary>
    /// Coroutine that loads the current candidate and keeps the buttons locked, checking IsReady
    /// once per frame, until the avatar view reports it is ready.
    /// </summary>
    private IEnumerator LoadAvatar()
    {
        // Locking here also covers the path from NextCandidateHead, which calls RefreshView
        // without a preceding Lock.
        this.Lock();

        var avatar = this.candidates.Current;
        this.headAvatarView.Load(avatar);
        this.headAvatarView.Flip = true;

        while (!this.headAvatarView.IsReady)
        {
            yield return null;
        }

        this.Unlock();
    }

    /// <summary>
    /// Disables both buttons, greys the cancel label and takes a transparent UIManager lock so no
    /// other input gets through during loading.
    /// </summary>
    private void Lock()
    {
        this.cancelButton.isEnabled = false;
        this.cancelLabel.color = Color.gray;
        this.okButton.isEnabled = false;
        SingletonBehaviour<UIManager>.Instance.Lock(UIManager.LockType.Transparent);
    }

    private void Unlock()
    {
        this.cancelButton.isEnabled = true;
        this.cancelLabel.color = Color.white;
        this.okButton.isEnabled = true;
        SingletonBehaviour<UIManager>.Instance.Unlock();
    }

    /// <summary>
    /// The current gender's button is disabled so it marks the selection and cannot be pressed
    /// again; the other button stays available.
    /// </summary>
    private void SelectMale()
    {
        this.maleButton.isEnabled = false;
        this.femaleButton.isEnabled = true;
        this.gender = AvatarModel.Gender.Male;
    }

    private void SelectFemale()
    {
        this.maleButton.isEnabled = true;
        this.femaleButton.isEnabled = false;
        this.gender = AvatarModel.Gender.Female;
    }
    #endregion

    /// <summary>
    /// Cursor over one fetched batch; Current is only valid while the index is below the array
    /// length.
    /// </summary>
    private class CandidateList
    {
        private int index;
        private AvatarModel[] models;

        public CandidateList(AvatarModel[] models)
        {
            this.index = 0;
            this.models = models;
        }

        public AvatarModel Current
        {
            get { return this.models[this.index]; }
        }

        public int Index
        {
            get { return this.index; }
        }

        /// <summary>
        /// The index is incremented before the bounds check, so after a false result it stays one
        /// past the end and Current would be out of range; callers fetch a new batch in that case.
        /// </summary>
        public bool Next()
        {
            ++this.index;
            return this.index < this.models.Length;
        }
    }
}
