/*
 * Lists the enhanceable materials as buttons under a title naming the current city's enhance
 * group. Picking one passes it to onSelected and then closes the window.
 */
using Model;
using System.Collections.Generic;

public class CityProductEnhanceMaterialSelectWindow : WindowUI {

    [UnityEngine.SerializeField]
    private Prefab elementPrefab;
    [UnityEngine.SerializeField]
    private UIGrid elementGird;
    [UnityEngine.SerializeField]
    private UILabel titleLabel;

    public void Initialize(List<MstEnhanceProduct> selectalbles, System.Action<MstEnhanceProduct> onSelected) {
        var cityModel = Game.User.TradeShip.CurrentCity;
        var enhanceGroupText = TradeDecorator.EnhanceGroupToText(cityModel);
        titleLabel.text = Localization.Format("TradeShip.CityEnhance.MaterialSelect.Title", enhanceGroupText);

        // Removes any earlier buttons first, so calling Initialize again does not stack a second
        // set.
        Util.DeleteAllChildren(elementGird.transform);
        foreach (var each in selectalbles)
        {
            var element = elementPrefab.InstantiateTo<CityProductEnhanceElementButton>(elementGird.transform);
            element.Initialize(each, (selected) => {
                onSelected(selected);
                Close();
            });
        }
    }
}
