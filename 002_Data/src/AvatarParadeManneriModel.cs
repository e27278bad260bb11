/*
 * Tracks an avatar's parade manneri point on top of server data. Joining a parade or appeasing a
 * noble each raises the point by half the avatar's personality, and the avatar counts as manneri
 * at 100 or more. Reduce and ReduceWithCrystal call the parade API and lower the point locally
 * only after that call succeeds.
 */
using UnityEngine;
using UniRx;
using UnityEngine.UI;

/// <summary>
/// アバターのパレード行儀の値を格納する``AvatarParadeManneriModel``を定義します。
/// </summary>
public class AvatarParadeManneriModel
{
    public const int ManneriLimit = 100;

    private Data.AvatarParadeManneri data;

    public AvatarParadeManneriModel(Data.AvatarParadeManneri data)
    {
        this.Update(data);
    }

    public int AvatarId { get { return data.avatarId; } }

    public void Update(Data.AvatarParadeManneri data)
    {
        this.data = data;
    }

    public void JoinToParade(AvatarModel avatar)
    {
        // Integer division drops the remainder, so personality 7 adds 3 and personality 1 adds
        // nothing.
        this.data.point += avatar.ability.personality / 2;
    }

    public void AppeaseNoble(AvatarModel avatar)
    {
        this.data.point += avatar.ability.personality / 2;
    }

    public int Point { get { return data.point; } }

    public bool IsManneri { get { return data.point >= ManneriLimit; } }

    public void Decrease()
    {
        // Removes one full limit: point 130 becomes 30, and point 60 would reach -40, so it is
        // clamped to 0.
        this.data.point -= ManneriLimit;
        if (this.data.point < 0)
        {
            this.data.point = 0;
        }
    }

    public UniPromise.Promise<UniRx.Unit> Reduce()
    {
        return Api.ParadeApi.ReduceManneri(this).Done(_ =>
        {
            this.Decrease();
        });
    }

    public UniPromise.Promise<UniRx.Unit> ReduceWithCrystal()
    {
        return Api.ParadeApi.ReduceManneriWithCrystal(this).Done(_ =>
        {
            this.Decrease();
        });
    }
}
