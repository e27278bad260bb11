/*
 * Hosts an AvatarSortView as its root UI. When the view emits a SortConfig, the window sorts the
 * avatar list it was given with AvatarSortHelper, publishes the result through OnSortObservable
 * and closes. Initialize must run before anyone subscribes, since it creates the subject.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UniRx;

//ノービスのスキル並び替え

//UseCase
// 1. 生成
// 2. 受け取り
// 3. ボタンで呼び出す
public class AvatarSortWindow : WindowUI
{
    // そもそも、初期化された際にListそのものを渡されているので、
    // ウィンドウには、並び替え通知の処理およびバリューをIObservableで渡すだけで良い
    private List<AvatarModel> avatarList;
    /// <summary>
    /// Created by Initialize; it emits the sorted list once per sort, just before the window
    /// closes.
    /// </summary>
    private UniRx.Subject<List<AvatarModel>> onSortSubject;

    /// <summary>
    /// 外部アクセス用Subject
    /// </summary>
    public IObservable<List<AvatarModel>> OnSortObservable
    {
        get
        {
            return onSortSubject.AsObservable();
        }
    }

    public void Initialize(List<AvatarModel> avatarList, string sortViewName = "AvatarSortView")
    {
        this.avatarList = avatarList;
        onSortSubject = new UniRx.Subject<List<AvatarModel>>();

        var sortView = SingletonBehaviour<UIManager>.Instance.GenerateUI<AvatarSortView>(sortViewName);
        this.SetRootUI(sortView);

        // The view's subject exists only after its Initialize, so the subscription must come after
        // this call.
        sortView.Initialize();

        // 受け取り
        sortView.OnSortObservable.Subscribe(sc => Sort(sc)).AddTo(this);
    }

    // 実装
    private void Sort(SortConfig sortConfig)
    {
        // Any order other than Descend, including None, sorts ascending.
        bool isAscend = true;
        if (sortConfig.orderType == SortConfig.OrderType.Descend)
        {
            isAscend = false;
        }

        switch (sortConfig.sortTarget)
        {
            case SortConfig.SortTarget.Skill:
                // Each helper's return value replaces the stored list, and that list is what gets
                // published.
                avatarList = AvatarSortHelper.SkillSort(avatarList, sortConfig.skillType, isAscend);
                break;
            case SortConfig.SortTarget.Ability:
                avatarList = AvatarSortHelper.AbilitySort(avatarList, sortConfig.abilityType, isAscend);
                break;
            case SortConfig.SortTarget.DressCode:
                avatarList = AvatarSortHelper.SortDressCode(avatarList, isAscend);
                break;
            default:
                // A None target throws here. The view keeps its sort button disabled until a
                // target is chosen.
                throw new ArgumentOutOfRangeException("SortConfigに実装されていない項目です");
        }
        // Subscribers receive the list before the window closes.
        onSortSubject.OnNext(avatarList);
        base.Close();
    }
}
