/*
 * Opens the butler menu screen: picks the butler avatar and its speech line, shows either the
 * event view or the desk, and creates ButlerMenuView once as the root UI, handing it the speech
 * label. During a collaboration whose category is not Butler, the collaboration butler and message
 * are tried first, with the normal butler as fallback.
 */
#pragma warning disable 1591
using UnityEngine;

public class ButlerMenuWindow : WindowUI
{
    private ButlerMenuView butlerMenuView;

    [SerializeField]
    UILabel butlerSpeechLebel;

    [SerializeField]
    GameObject butlerDeskObj;

    [SerializeField] ButlerEventView butlerEventView;

    //NGUIアバター
    [SerializeField]
    private GameObject NGUIAvatar;
    //NGUIアバター(コラボ)
    [SerializeField]
    private GameObject NGUICollaboAvatar;


    private void Start()
    {
        bool isCollaboEvent = false;
        NGUIAvatarControl NGUIControl = null;

        //コラボ中はセリフやイベント開始表示をコラボ用に変更
        //コラボバトラー未実装の場合は存在チェック内で通常執事を指定
        if (Game.Evt.IsCollaboration && Game.Evt.collaboration.category != EvtCollaboration.Category.Butler)
        {
            isCollaboEvent = true;
            // This may return null; the block below then builds the normal butler and overwrites
            // the label, while isCollaboEvent stays true.
            NGUIControl = AvatarManager.NpcAvatars.CallNGUICollaborationButler(
                Game.Evt.collaboration.category,
                NGUICollaboAvatar, 
                0
            );
            butlerSpeechLebel.text = Game.Evt.collaboration.menuMessage; 
        }

        if (NGUIControl == null)
        {
            //アバターアニメーション
            NGUIControl = AvatarManager.Avatars.GenerateNGUIControl(
                DummyAvatarModelFactory.Butler(),
                NGUIAvatar);
            //ラベル
            butlerSpeechLebel.text = Localization.Get("ButlerMenu.TopButler.Message");
        }
        // NGUIControl is non-null here whichever branch built it.
        NGUIControl.SetDirection(isFront: true, isLeft: true);

        //コラボ中はイベント中オブジェクトを有効化
        if (isCollaboEvent == true)
        {
            // A collaboration shows the event view and hides the desk object; otherwise the
            // reverse.
            butlerEventView.gameObject.SetActive(true);
            butlerEventView.Initialize();

            //机と巻紙は無効化
            butlerDeskObj.SetActive(false);
        }
        else
        {
            butlerEventView.gameObject.SetActive(false);
            butlerDeskObj.SetActive(true);
        }

        // The view is created only once, and its Initialize gets the label set above.
        if (butlerMenuView == null)
        {
            butlerMenuView = SingletonBehaviour<UIManager>.Instance.GenerateUI<ButlerMenuView>();
            SetRootUI(butlerMenuView);
            butlerMenuView.Initialize(butlerSpeechLebel);
        }
    }
}
