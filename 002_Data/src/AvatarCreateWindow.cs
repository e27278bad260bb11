/*
 * Hosts the avatar creation flow in its own stack navigation. Awake builds that navigation and
 * loads the butler figure, Start pushes the name entry view as the root, and each later step
 * pushes itself onto this stack. The push and pop callbacks play the forward and back sounds. Open
 * and Close are ignored while an animation is running.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AvatarCreateWindow : BaseUI
{
    private AvatarNameSelectView nameView;
    #region [Property & Field] Sound
    public string forwardSe;
    public string backSe;
    public string openSe = "se_common_open";
    #endregion
    #region [Property & Field] Unity
    [SerializeField] private UIAvatarView butler;
    #endregion

    #region [Public Methods] Unity
    private void Start()
    {
        // Skips generation when a name view has already been assigned.
        if (this.nameView == null)
        {
            this.nameView = SingletonBehaviour<UIManager>.Instance.GenerateUI<AvatarNameSelectView>("AvatarCreate_01_Name");
            this.SetRootUI(this.nameView);
        }
    }
    #endregion

    #region [Override Methods]
    public override void Awake()
    {
        base.Awake();

        // Built in Awake so the stack exists before Start pushes the root view into it.
        this.localNavigation =
                new NavigationController(this, NavigationController.NavigationType.Stack)
                {
                    OnPushUI = this.OnPushUI,
                    OnPopUI = this.OnPopUI
                };

        this.butler.Load(DummyAvatarModelFactory.Butler());
    }

    public override void Open(bool animation)
    {
        if (this.IsAnimating)
        {
            return;
        }

        // An empty sound name means no open sound is played.
        if (this.openSe != string.Empty)
        {
            SingletonBehaviour<SoundManager>.Instance.PlaySound(this.openSe);
        }

        // Takes the next unused NGUI panel depth so this window draws above the panels that
        // already exist.
        BaseDepth = UIPanel.nextUnusedDepth;

        base.Open(animation);
    }

    public override void Close(bool animation)
    {
        if (this.IsAnimating)
        {
            return;
        }

        base.Close(animation);
    }
    #endregion

    protected override void OnAppear()
    {
        base.OnAppear();
    }

    public void SetRootUI(BaseUI ui)
    {
        this.AddChild(ui);
        // The root view is pushed without animation.
        this.localNavigation.PushUI(ui, false);
    }

    public virtual void OnCloseButtonClicked()
    {
        this.Close();
    }

    public void OnPushUI(BaseUI ui)
    {
        // The forward sound needs more than one entry in the stack, so it is skipped while the
        // stack holds at most one view.
        if (this.localNavigation.Count > 1 && this.forwardSe != string.Empty)
        {
            SingletonBehaviour<SoundManager>.Instance.PlaySound(this.forwardSe);
        }
    }

    public void OnPopUI(BaseUI ui)
    {
        if (this.backSe != string.Empty)
        {
            SingletonBehaviour<SoundManager>.Instance.PlaySound(this.backSe);
        }
    }

}
