/*
 * Presents the top-graduate costume reward for a university. The window closes through its
 * callback. Then the male and the female top costume patterns are granted, half a second apart.
 * Each grant launches a homing apparel icon with a follow effect and adds one item to the
 * inventory.
 */
using System.Collections;
using UnityEngine;

public class SequenceUniversityCostume : SequenceBase
{
    Model.MstUniversity mstUniversity;


    public void Initialize(Model.MstUniversity mstUniversity)
    {
        this.mstUniversity = mstUniversity;
    }
    
    
    protected override IEnumerator Flow()
    {
        yield return Play();
    }


    IEnumerator Play()
    {
        bool finish = false;
        
        var topWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<TopGraduateCostumeWindow>("TopGraduateCostumeWindow");
        topWindow.Initialize(mstUniversity, () => { finish = true; });

        while (!finish) { yield return null; }

        // Neither pattern is granted before the window's callback has fired.
        GrantTopCostumePattern(mstUniversity.TopMaleCostumePattern);
        yield return new WaitForSeconds(0.5f);
        GrantTopCostumePattern(mstUniversity.TopFemaleCostumePattern);
    }


    void GrantTopCostumePattern(Model.MstItem patternItem)
    {
        var icon = SingletonBehaviour<IconLauncher>.Instance.CreateHomingApparelIcon(Vector3.zero, patternItem, 1);
        // The item is added as soon as the icon is launched, not when it arrives.
        Game.User.Items.ObtainItem(patternItem.Id, 1);
        SetHomingEffect(icon);
    }


    void SetHomingEffect(HomingIcon icon)
    {
        Util.InstantiateTo(icon.gameObject, SharedPrefab.Find("UIEffFollow"));
    }
}
