/*
 * Window that creates the tutor list view on start, makes it the root and fills it. On disappear
 * it destroys that view immediately and asks the atlas manager to drop unused cache.
 */
using UnityEngine;
using UniRx;

public class TutorSelectWindow : WindowUI {

    private TutorSelectView listView;

    private void Start()
    {
        if (this.listView == null)
        {
			this.listView = SingletonBehaviour<UIManager>.Instance.GenerateUI<TutorSelectView>("TutorSelectView");
            this.SetRootUI(this.listView);

            this.listView.InitializeView();

        }
    }

    protected override void OnDisappear()
    {
        GameObject.DestroyImmediate(this.listView.gameObject);

        base.OnDisappear();
        AtlasManager.Instance.RemoveUnusedCache();
    }
}
