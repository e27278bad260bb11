/*
 * Tracks whether the normal and special login bonuses have been received and keeps the history
 * returned for each one. Each Attend method reads the current bonus id from Game.Opr and asks
 * LoginBonusApi to receive it. On success it sets the matching flag and appends the history.
 */
using System;
using System.Collections.Generic;
using UniRx;

public class UserLoginBonus
{
    /// <summary>
    /// 今日ログインボーナスをもらったかどうか
    /// </summary>
    public bool normalReceived;
    public bool specialReceived;

    /// <summary>
    /// もらったログインボーナスのリスト
    /// </summary>
    public List<LoginBonusHistory> normalLoginBonusHistories;
    public List<LoginBonusHistory> specialLoginBonusHistories;


    public UserLoginBonus()
    {
        this.normalReceived = false;
        this.specialReceived = false;

        this.normalLoginBonusHistories = new List<LoginBonusHistory>();
        this.specialLoginBonusHistories = new List<LoginBonusHistory>();
    }

    public UniPromise.Promise<LoginBonusHistory> AttendNormalLogin()
    {
        int loginBonusId = Game.Opr.normalLoginBonus.id;
        return Api.LoginBonusApi.Receive(loginBonusId)
            .Done(history =>
                  {
                // The flag and the list change only inside the Done callback, so nothing is
                // recorded until the request completes.
                this.normalReceived = true;
                this.normalLoginBonusHistories.Add(history);
            });
    }

    public UniPromise.Promise<LoginBonusHistory> AttendSpecialLogin()
    {
        // Throws synchronously, before any API call, when no special bonus is configured, instead
        // of returning a promise.
        if (Game.Opr.specialLoginBonus == null)
        {
            throw new Exception("Not Find SpecialLoginBonus");
        }

        int loginBonusId = Game.Opr.specialLoginBonus.id;
        return Api.LoginBonusApi.Receive(loginBonusId)
            .Done(history =>
                  {
                this.specialReceived = true;
                this.specialLoginBonusHistories.Add(history);
            });
    }
}
