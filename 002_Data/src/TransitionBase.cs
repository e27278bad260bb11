/*
 * Base for full-screen transitions that open or close while a coroutine waits for the move to
 * finish. Transit sets isPlaying, starts Open or Close, then yields each frame until OnAppear or
 * OnDisappear clears the flag.
 */
using UnityEngine;
using System.Collections;

public abstract class TransitionBase : BaseUI {
    protected bool isPlaying = false;

    public virtual void Start() {
        if(!this.isPlaying) {
            this.Open(false);
        }
    }


    /// <summary>
    /// True closes an open transition and false opens a closed one; if it is already in the
    /// requested state, it returns at once.
    /// </summary>
    public IEnumerator Transit(bool dir) {
        this.isPlaying = true;

        if (dir) {
            if (this.IsOpen) {
                this.Close();
            } else {
                yield break;
            }
        } else {
            if (this.IsOpen) {
                yield break;
            }
            this.Open();
        }
        while (this.isPlaying) {
            yield return null;
        }
    }

    protected override void OnAppear() {
        base.OnAppear();
        isPlaying = false;
    }
    protected override void OnDisappear() {
        base.OnDisappear();
        isPlaying = false;
    }
}
