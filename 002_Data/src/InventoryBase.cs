/*
 * Base for facility inventory screens. ExpandCapacity opens the extension window for the
 * subclass's Facility and redraws through UpdateView in both callbacks; only the first callback
 * also plays the bar's expand effect.
 */
using UnityEngine;
using UniRx;
using Tutorial;

public abstract class InventoryBase : NavigationUI
{
  protected abstract FacilityModel Facility { get; }

  public InventoryNavigationBar NavigationBar
  {
    get
    {
      return base.NavigationBar as InventoryNavigationBar;
    }
  }

  public void ExpandCapacity()
  {
    var ui = SingletonBehaviour<UIManager>.Instance.PresentUI<InventoryExtensionWindow>();
    ui.Initialize(this.Facility,() =>
    {
      // The window may call back after this screen has been destroyed, hence the guard.
      if (AlreadyDestroyed()) { return; }
      this.UpdateView();
      this.NavigationBar.ShowExpandEffect();
    },
    () =>
    {
      if (AlreadyDestroyed()) { return; }
      this.UpdateView();
    });
  }
	
  protected abstract void UpdateView();
}
