/*
 * Window whose root UI is a SchoolView, created lazily through UIManager in Start or on first View
 * access, whichever comes first. ListView returns null until one of these has run, while View
 * always creates the view.
 */
using UnityEngine;

public class SchoolWindow : WindowUI
{

        private SchoolView listView;

        public SchoolView ListView
        {
                get
                {
                        return listView;
                }
        }

        private void Start()
        {
                if (listView == null)
                {
                        listView = SingletonBehaviour<UIManager>.Instance.GenerateUI<SchoolView>("SchoolView");
                        SetRootUI(listView);
                }
        }

        public SchoolView View
        {
                get
                {
                        if (listView == null)
                        {
                                listView = SingletonBehaviour<UIManager>.Instance.GenerateUI<SchoolView>("SchoolView");
                                SetRootUI(listView);
                        }
                        return listView;
                }
        }
}
