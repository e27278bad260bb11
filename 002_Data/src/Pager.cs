/*
 * Page dot whose Active setter shows the on object and hides the off one, or the reverse.
 */
using UnityEngine;

public class Pager : MonoBehaviour
{
    bool _active;

    [SerializeField] GameObject on;
    [SerializeField] GameObject off;

    public bool Active
    {
        set
        {
            _active = value;
            on.SetActive(_active);
            off.SetActive(!_active);
        }

        get { return _active; }
    }
}
