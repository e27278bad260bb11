/*
 * Builds confirmation windows spoken by the trade ship's captain avatar in balloon style. When no
 * captain is set, it falls back to the butler presentation. Every call reads the captain from
 * Game.User at the moment it runs, so the speaker follows the current crew.
 */
using Model;

public class TradeConfirm
{
    public static AvatarConfirmWindow GenerateOK(string message)
    {
        // The message-only overload uses the Idle animation.
        return GenerateOK(message, AnimationRequest.Idle());
    }
    
    public static AvatarConfirmWindow GenerateOK(string message, AnimationRequest animation)
    {
        var avatarModel = Game.User.TradeShip.CaptainAvatar;
        if (avatarModel != null) {
            var window = AvatarConfirmWindow.GenerateOK(message, avatarModel, animation);
            // IsBalloon is set only in the captain branch; butler windows keep the style
            // AvatarConfirmWindow gives them.
            window.IsBalloon = true;
            return window;
        }
        else {
            return AvatarConfirmWindow.GenerateOKAsButler(message, animation);
        }
    }

    public static AvatarConfirmWindow GenerateOKCancel(string message, AnimationRequest animation)
    {
        var avatarModel = Game.User.TradeShip.CaptainAvatar;
        if (avatarModel != null) {
            var window = AvatarConfirmWindow.GenerateOKCancel(message, avatarModel, animation);
            window.IsBalloon = true;
            return window;
        }
        else {
            return AvatarConfirmWindow.GenerateOKCancelAsButler(message, animation);
        }
    }

    public static AvatarConfirmWindow GenerateYesNo(string message, AnimationRequest animation)
    {
        var avatarModel = Game.User.TradeShip.CaptainAvatar;
        if (avatarModel != null) {
            var window = AvatarConfirmWindow.GenerateYesNo(message, avatarModel, animation);
            window.IsBalloon = true;
            return window;
        }
        else {
            return AvatarConfirmWindow.GenerateYesNoAsButler(message);
        }
    }

    public static ConfirmAvatarCommentWindow GenerateAvatarCommentWindow(string avatarComment, string message, AnimationRequest animation)
    {
        var avatarModel = Game.User.TradeShip.CaptainAvatar;
        if (avatarModel == null) {
            // A dummy butler avatar model stands in for the captain, so the same comment window
            // factory serves both cases.
            avatarModel = DummyAvatarModelFactory.Butler();
        }
        return ConfirmAvatarCommentWindow.GenerateOK(message, avatarModel, avatarComment, animation);
    }
}
