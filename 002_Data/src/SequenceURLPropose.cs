/*
 * Handles a proposal reached through a shared avatar code. SetAvatarCode stores the code in a
 * static field and shows an icon. CheckAndGenerate starts the sequence only when the game is home
 * and idle. Flow takes the pending code, searches for the avatar by code, and shows either a
 * reason it cannot propose or a confirmation. Only after the confirmation does it open the avatar
 * window for the proposal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SequenceURLPropose : SequenceBase
{
    /// <summary>
    /// Pending code shared by all instances; non-null means a proposal is waiting, and Flow clears
    /// it.
    /// </summary>
    static string avatarCode;

    string code;
    AvatarModel avatar;
    bool canPropose;


    public static void SetAvatarCode(string code)
    {
        avatarCode = code;
        GameController.ShowURLProposeIcon();
    }


    protected override IEnumerator Flow()
    {
        GameController.HideURLProposeIcon();

        // The code is copied and cleared at once, so CheckAndGenerate returns early and no second
        // sequence is created for the same code.
        code = avatarCode;
        avatarCode = null;

        yield return Search();
        yield return ShowMessage();

        if (canPropose)
        {
            yield return ShowWindow();
        }
    }


    IEnumerator Search()
    {
        bool finish = false;

        // Only Done sets finish, and a null model is later shown as an invalid code.
        Api.AvatarSearchApi.CodeSearch(code)
            .WithLock(UIManager.LockType.Transparent)
            .Done(model =>
            {
                avatar = model;
                finish = true;
            });

        while (!finish) { yield return null; }
    }


    IEnumerator ShowMessage()
    {
        bool finish = false;
        AvatarConfirmWindow confirm;

        // The first failing check wins. For example, the user's own married avatar gets the
        // own-avatar message, not the married one.
        if (avatar == null)
        {
            var message = Localization.Get("MarriageURLEvent.Confirm.Message.InvalidURL");
            confirm = ShowInvalidWindow(message);
        }
        else if (avatar.userId == Game.User.Id)
        {
            var message = Localization.Get("MarriageURLEvent.Confirm.Message.MyAvatar");
            confirm = ShowInvalidWindow(message);
        }
        else if (avatar.IsMarried)
        {
            var message = Localization.Get("MarriageURLEvent.Confirm.Message.Married");
            confirm = ShowInvalidWindow(message);
        }
        else if (avatar.retired)
        {
            var message = Localization.Get("MarriageURLEvent.Confirm.Message.Retired");
            confirm = ShowInvalidWindow(message);
        }
        else if (avatar.CanMarry == false)
        {
            var message = Localization.Get("MarriageURLEvent.Confirm.Message.CannotMarry");
            confirm = ShowInvalidWindow(message);
        }
        else
        {
            var message = Localization.Get("MarriageURLEvent.Confirm.Message");
            confirm = AvatarConfirmWindow.GenerateOK(message, avatar);
            // The only branch that enables ShowWindow.
            canPropose = true;
        }

        confirm.OnDisappeared = () => { finish = true; };

        while (!finish) { yield return null; }
    }


    AvatarConfirmWindow ShowInvalidWindow(string message)
    {
        return AvatarConfirmWindow.GenerateOKAsButler(message);
    }


    IEnumerator ShowWindow()
    {
        bool finish = false;

        var window = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarWindow>();
        window.Initialize(view => { view.InitializeForURLProposal(avatar); }, null);
        window.ConfirmClose = true;
        window.OnDisappeared = () => { finish = true; };
        
        while (!finish) { yield return null; }
    }


    public static void CheckAndGenerate()
    {
        // Every condition must pass: a pending code, an ingame controller, the home scene, the
        // normal state, and no running tutorial.
        if (avatarCode == null ||
            IngameController.Instance == null ||
            SceneContext.IsHome == false ||
            IngameController.Instance.IsNormalState == false ||
            SingletonBehaviour<TutorialManager>.Instance.InTutorial)
        {
            return;
        }

        SingletonBehaviour<SequenceManager>.Instance.Generate<SequenceURLPropose>();
        SingletonBehaviour<SequenceManager>.Instance.StartSequence();
    }
}
