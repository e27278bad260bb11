/*
 * Drives a noble's random talk bubble. Activate marks it active and starts a loop of two
 * coroutines: OpenRoutine waits three seconds, then every three seconds has a 30 percent chance to
 * show a message, and CloseRoutine in the same way closes it with a 30 percent chance before
 * handing back to the open step. Suspend and Resume stop and restart the loop only while active,
 * and Deactivate stops it until the next Activate. Subclasses change the start condition, the
 * message and the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

public class ParadeNobleTalkController : MonoBehaviour
{
    private const float waitSeconds = 3f;
    private const float percentOfOpen = 30f;
    private const float percentOfClose = 30f;
    protected ParadeAvatarControl avatar;
    protected bool isActive;
    protected AvatarTalkPopup talkPopup;

    public void Initialize(ParadeAvatarControl avatar)
    {
        this.avatar = avatar;
        // Starting deactivated leaves the component disabled with no bubble until Activate.
        this.Deactivate();
    }

    public void Activate()
    {
        this.isActive = true;
        this.StartRoutine();
    }

    public void Deactivate()
    {
        this.EndRoutine();
        this.isActive = false;
    }

    public void Suspend()
    {
        if (this.isActive)
        {
            this.EndRoutine();
        }
    }

    public void Resume()
    {
        if (this.isActive)
        {
            this.StartRoutine();
        }
    }

    protected virtual void StartRoutine()
    {
        // EndRoutine disables the component, so it has to be enabled again before a coroutine can
        // start.
        base.enabled = true;
        base.StartCoroutine(this.OpenRoutine());
    }

    private void EndRoutine()
    {
        if (this.talkPopup != null)
        {
            this.talkPopup.Close();
            this.talkPopup = null;
        }
        // The bubble is closed before the coroutines stop, so no popup is left open without a
        // routine to close it.
        base.StopAllCoroutines();
        base.enabled = false;
    }

    private IEnumerator OpenRoutine()
    {
        yield return new WaitForSeconds(3f);
        // If a bubble already exists the loop is skipped and the close step starts directly; an
        // empty or null message is not shown and the next three-second try follows.
        while (this.talkPopup == null)
        {
            // At 30 percent per try about 3.3 tries are needed on average, so a bubble tends to
            // appear some ten seconds after the first wait.
            if (UnityEngine.Random.Range(0f, 100f) < 30f)
            {
                string message = this.GetMessage();
                if (!string.IsNullOrEmpty(message))
                {
                    this.GenerateTalkPopup(this.avatar, message, true);
                    break;
                }
            }
            yield return new WaitForSeconds(3f);
        }
        // Each routine starts the other when it ends, so the cycle only stops through
        // StopAllCoroutines in EndRoutine.
        base.StartCoroutine(this.CloseRoutine());
        yield break;
    }

    private IEnumerator CloseRoutine()
    {
        yield return new WaitForSeconds(3f);
        while (this.talkPopup != null)
        {
            if (UnityEngine.Random.Range(0f, 100f) < 30f)
            {
                this.talkPopup.Close();
                this.talkPopup = null;
                break;
            }
            yield return new WaitForSeconds(3f);
        }
        base.StartCoroutine(this.OpenRoutine());
        yield break;
    }

    protected virtual string GetMessage()
    {
        ParadeNobleModel noble = Game.User.ParadeBundle.Parade.CurrentNoble;
        return ParadeNobleDecorator.NobleEmotionalMessage(noble);
    }

    protected string FormatedMessage(string key)
    {
        string text = Localization.Get(key);
        // Text without a placeholder is returned as it is, with no need for a current noble.
        if (!text.Contains("{0}"))
        {
            return text;
        }
        ParadeNobleModel currentNoble = Game.User.ParadeBundle.Parade.CurrentNoble;
        ParadeNobleDemandModel paradeNobleDemandModel = (currentNoble != null) ? currentNoble.Demand : null;
        if (currentNoble == null || paradeNobleDemandModel == null)
        {
            // A null result, like an empty one, is not shown by OpenRoutine when it comes through
            // GetMessage.
            return null;
        }
        // An item demand fills {0} with the item name; any other demand uses the costume name.
        string demandName = (!paradeNobleDemandModel.IsItem) ? paradeNobleDemandModel.MstCostume.Name : paradeNobleDemandModel.MstItem.Name;
        return string.Format(text, demandName);
    }

    protected virtual void GenerateTalkPopup(FieldAvatarBase control, string message, bool isResizeFreely)
    {
        this.talkPopup = SingletonBehaviour<UIManager>.Instance.GenerateUI<AvatarTalkPopup>();
        this.talkPopup.Initialize(control, message, isResizeFreely);
    }
}
