/*
 * Shows one person of the family tree as a record card. Setup fills in the position, names and
 * gender icon from FamilyRecordData and colours the position label by relation. The avatar icon is
 * fetched only on the first OnRender, and taps open an avatar window once the icon has loaded. The
 * serializable key-value classes let the relation-to-colour map be edited in the inspector.
 */
using UnityEngine;

[System.Serializable]
class FamilyTreeRelationEnumAndColor : rallaren.KeyAndValue<FamilyTreeRelationEnum, Color>
{
}

[System.Serializable]
class FamilyTreeRelationEnumToColorDictionary : rallaren.UnityDictionary<FamilyTreeRelationEnum, Color, FamilyTreeRelationEnumAndColor>
{
}

public class FamilyRecord : MonoBehaviour
{
    [SerializeField] UILabel positionLabel;
    [SerializeField] FamilyTreeRelationEnumToColorDictionary familyTreeRelationEnumToColor;
    [SerializeField] UISprite maleIcon;
    [SerializeField] UISprite femaleIcon;
    [SerializeField] UILabel avatarNameLabel;
    [SerializeField] UILabel playerNameLabel;
    [SerializeField] AvatarIconView iconView;
    [SerializeField] UIDragCamera dragCamera;


    FamilyRecordData data;
    FamilyTreeRelationEnum relation;

    public void Setup(FamilyRecordData data, FamilyTreeRelationEnum relation)
    {
        this.data = data;
        this.relation = relation;
        // Dragging on the card moves the main UI camera's draggable camera.
        dragCamera.draggableCamera = UICamera.mainCamera.GetComponent<UIDraggableCamera>();

        UpdatePositionLabel();
        UpdatePlayerName();
        UpdateAvatarName();
        UpdateGenderIcon();
    }

    #region head icon
    UniPromise.Promise<AvatarModel> _promiseAvatarModel;
    UniPromise.Promise<AvatarModel> PromiseAvatarModel()
    {
        // The API request is issued on the first call only; later calls reuse the same promise.
        return _promiseAvatarModel = _promiseAvatarModel ?? Api.AvatarApi.Show(data.avatarId);
    }
    #endregion

    public string PlayerNameLabelText
    {
        get { return data.playerName; }
    }

    void UpdatePositionLabel()
    {
        positionLabel.text = GeneratePositionLabelText();
        positionLabel.color = familyTreeRelationEnumToColor.GetValue(relation);
    }

    public string GeneratePositionLabelText()
    {
        switch (relation)
        {
            case FamilyTreeRelationEnum.Head:
                // Generation 1 has its own text; other generations format the number, for example
                // 3, into the HeadGeneration string. Relations outside the three cases throw.
                return data.headGeneration != 1
                    ? Localization.Format("FamilyRecord.HeadGeneration", data.headGeneration)
                    : Localization.Get("FamilyRecord.HeadGeneration.First");
            case FamilyTreeRelationEnum.Spouse:
                return Localization.Get("FamilyRecord.Spouse");
            case FamilyTreeRelationEnum.Other:
                return Localization.Get("FamilyRecord.Other");
            default:
                throw new System.Exception();
        }
    }

    void UpdateGenderIcon()
    {
        // Exactly one of the two gender icons is active.
        maleIcon.gameObject.SetActive(data.male);
        femaleIcon.gameObject.SetActive(!data.male);
    }

    void UpdateAvatarName()
    {
        avatarNameLabel.text = data.avatarName;
    }

    void UpdatePlayerName()
    {
        playerNameLabel.text = Localization.Format("FamilyRecord.PlayerName", data.playerName);
    }

    void ShowAvatarHead()
    {
        // avatarModel is stored only after the icon view has applied its texture, so taps are
        // ignored until then.
        PromiseAvatarModel().Done(model =>
        {
            iconView.Model = model;
            iconView.onSuccess = () =>
            {
                this.avatarModel = model;
            };
        });
    }

    AvatarModel avatarModel;

    bool isLoad;

    static AvatarManager GetAvatarManager()
    {
        return SingletonBehaviour<AvatarManager>.Instance;
    }

    #region For Messages from UIEventTrigger
    public void OnScopeTapped()
    {
        if (avatarModel == null)
        {
            return;
        }
        // The window's view is set up through the callback with the stored model, the player name,
        // the relation and the same position text as the label.
        var window = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarWindow>();
        window.Initialize(view =>
        {
            view.InitializeForFamilyTree(avatarModel, data.playerName, relation, GeneratePositionLabelText());
        }, null);
    }
    #endregion

    void OnRender()
    {
        // isLoad makes the avatar request run only once, however often OnRender is called.
        if (!isLoad)
        {
            ShowAvatarHead();
            isLoad = true;
        }
    }
}
