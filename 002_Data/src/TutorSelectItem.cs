/*
 * One row in the tutor list. It shows a tutor's avatar in its teacher idle animation, plus the
 * tutor's name and text. The ask button presents the period-selection window for that tutor.
 * Initialize must run first, since OnAskButton passes the stored tutor.
 */
using UnityEngine;
using UniRx;
using Model;


public class TutorSelectItem : MonoBehaviour
{

    [SerializeField] private UILabel nameLabel;
    [SerializeField] private UILabel descriptionLabel;
    [SerializeField] private GameObject avatorPos;

    private Model.MstTutor mst;
    private TutorSetPeriodWindow window;

    public void Initialize(Model.MstTutor mst)
    {
        NGUIAvatarControl avatorControl = AvatarManager.Avatars.GenerateNGUIControl(mst.AvatarModel, this.avatorPos);
        string animationName = AvatarManager.NpcAvatars.GetTeacherAnimationName(mst.AvatarModel.type);

        avatorControl.ChangeAnimation(AnimationRequest.Avatar.Idle(animationName));
        avatorControl.transform.localPosition = Vector3.zero;

        this.nameLabel.text = mst.Name;
        this.descriptionLabel.text = mst.Text;

        this.mst = mst;
    }

    public void OnAskButton()
    {
        // Presents the window at most once while the reference holds; the window hands the tutor
        // to its view in its own Start.
        if (this.window == null)
        {
            this.window = SingletonBehaviour<UIManager>.Instance.PresentUI<TutorSetPeriodWindow>("TutorSetPeriodWindow");
            this.window.Initialize(mst);
        }
    }
}
