/// <summary>
/// Static forwarders to SettingApi for the linking and invitation codes.
/// </summary>
public class SettingModel
{
    public static UniPromise.Promise<UniRx.Unit> LinkingCode()
    {
        return Api.SettingApi.LinkingCode();
    }

    public static UniPromise.Promise<string> InvitationCode()
    {
        return Api.SettingApi.InvitationCode();
    }
}
