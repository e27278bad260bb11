/*
 * Window for choosing the enhancement tool. Its grid holds a no-tool button first, then the tool
 * buttons for the current city's enhance group, then a crystal button. Each button builds a
 * ToolSelection, passes it to onSelected and closes the window.
 */
using Model;
using System.Linq;
using System;
using UnityEngine;

public class CityProductEnhanceToolSelectWindow : WindowUI {
    [SerializeField]
    private Prefab buttonElementPrefab;
    [SerializeField]
    private UIGrid grid;
    [SerializeField]
    private UILabel titleLabel;

    private Action<CityProductEnhanceView.ToolSelection> onSelected;
    private MstEnhanceProduct enhance;
    /// <summary>
    /// Filled by SetupElementsForProcess from the first two tools of the enhancement.
    /// </summary>
    MstEnhanceTool high;
    MstEnhanceTool low;
    int crystal;
    public void Initialize(MstEnhanceProduct enhance, int crystal, Action<CityProductEnhanceView.ToolSelection> onSelected)
    {
        this.enhance = enhance;
        this.crystal = crystal;
        this.onSelected = onSelected;

        var cityModel = Game.User.TradeShip.CurrentCity;
        var enhanceGroupText = TradeDecorator.EnhanceGroupToText(cityModel);
        titleLabel.text = Localization.Format("TradeShip.CityEnhance.ToolSelect.Title", enhanceGroupText);
        SetupElements();
    }

    private void SetupElements()
    {
        {
            // The no-tool button is always first and reports a selection of kind None.
            var element = buttonElementPrefab.InstantiateTo< CityProductEnhanceElementButton>(grid.transform);
            element.InitializeForToolEmpty(() =>
            {
                var selection = new CityProductEnhanceView.ToolSelection(CityProductEnhanceView.ToolSelectionKind.None);
                onSelected(selection);
                Close();
            });
        }

        // The Advance group uses just the first tool; every other group needs at least two tools.
        var isEnhance = Game.User.TradeShip.CurrentCity.MstCity.EnhanceGroup == CityEnhanceGroup.Advance;
        if (isEnhance)
        {
            SetupElementsForAdvance();
        }
        else
        {
            SetupElementsForProcess();
        }

        {
            // The crystal button is always last and shows the crystal count given to Initialize.
            var element = buttonElementPrefab.InstantiateTo<CityProductEnhanceElementButton>(grid.transform);
            element.InitializeForCrystal(crystal, () =>
            {
                var selection = new CityProductEnhanceView.ToolSelection(CityProductEnhanceView.ToolSelectionKind.Crystal);
                onSelected(selection);
                Close();
            });
        }
    }

    private void SetupElementsForAdvance()
    {
        // LINQ First throws if EnhanceTools is empty.
        var tool = enhance.EnhanceTools.First();
        {
            var element = buttonElementPrefab.InstantiateTo<CityProductEnhanceElementButton>(grid.transform);
            element.Initialize(tool, (_) =>
            {
                var selection = new CityProductEnhanceView.ToolSelection(tool);
                onSelected(selection);
                 Close();
            });
        }
    }

    private void SetupElementsForProcess()
    {
        // Orders the first two tools by bonus chance; if they are equal, index 1 becomes high and
        // index 0 becomes low.
        if (enhance.EnhanceTools[0].BonusSuccessProbability > enhance.EnhanceTools[1].BonusSuccessProbability)
        {
            high = enhance.EnhanceTools[0];
            low = enhance.EnhanceTools[1];
        }
        else
        {
            high = enhance.EnhanceTools[1];
            low = enhance.EnhanceTools[0];
        }
        {
            // The lower-chance tool is added before the higher one, so the buttons run from weaker
            // to stronger.
            var element = buttonElementPrefab.InstantiateTo<CityProductEnhanceElementButton>(grid.transform);

            element.Initialize(low, (_) =>
            {
                var selection = new CityProductEnhanceView.ToolSelection(low);
                onSelected(selection);
                Close();
            });
        }
        {
            var element = buttonElementPrefab.InstantiateTo<CityProductEnhanceElementButton>(grid.transform);
            element.Initialize(high, (_) =>
            {
                var selection = new CityProductEnhanceView.ToolSelection(high);
                onSelected(selection);
                Close();
            });
        }
        // Puts a new empty object under the grid after the buttons are added.
        var temp = new GameObject();
        Util.Reparent(grid.gameObject, temp);
    }
}
