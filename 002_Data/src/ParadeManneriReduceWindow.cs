/*
 * Offers two ways to pay for lowering a parade member's manneri: crystal or money. Prices are read
 * from the current event settings in Initialize. Each button opens a confirm window whose handler
 * sends the request under a transparent UI lock. On success onReduce runs and this window closes;
 * on conflict this window closes and onConflict receives the result.
 */
using UnityEngine;

public class ParadeManneriReduceWindow : WindowUI
{
	ParadeMemberModel member = null;
	int needMoney = 0;
	int needCrystal = 0;
	System.Action onReduce = null;
	System.Action<string> onConflict = null;

	[SerializeField] UIAvatarView avatarView = null;
	[SerializeField] UILabel messageLabel = null;
	[SerializeField] UILabel needMoenyLabel = null;
	[SerializeField] UILabel needCrystalLabel = null;


	public void Initialize(ParadeMemberModel member,
												System.Action onReduce,
												System.Action<string> onConflict)
	{
		this.member = member;
		this.onReduce = onReduce;
		this.onConflict = onConflict;

		needMoney = EvtParade.Current.setting.reduceManneriMoney;
		needCrystal = EvtParade.Current.setting.reduceManneriCrystal;
		avatarView.Load(DummyAvatarModelFactory.Butler(), null);
		messageLabel.text = Localization.Get("ParadeManneriReduceWindow.Message");
		needMoenyLabel.text = needMoney.ToString();
		needCrystalLabel.text = needCrystal.ToString();
	}


	public void OnCrystalButtonClicked()
	{
		UseDiamondWindow window = UseDiamondWindow.GenerateYesNo(
			Localization.Get("ParadeManneriReduceWindow.CrystalConfirm"), 
			needCrystal, string.Empty);
		// apply receives the crystal cost only after the server call succeeds. On conflict, the
		// confirm window closes as well.
		window.onUseCrystal = (apply) => {
			Game.User.ParadeBundle.ReduceManneriWithCrystal(member)
				.WithLock (UIManager.LockType.Transparent)
				.Done (_ => {
					apply(needCrystal, Vector3.zero);
					onReduce.Invoke ();
					Close();
				})
				.Conflict (_ => {
					window.Close();
				})
				.Conflict(_ => {
					Close();
				})
				.Conflict(onConflict)
				.AddTo(this);
		};
	}


	public void OnMoneyButtonClicked()
	{
		var window = ConfirmWindow.GenerateYesNo(
			Localization.Format("ParadeManneriReduceWindow.MoneyConfirm", needMoney));
		window.onOK = (_) => {

			// Money is checked locally first; when short, only a notice appears and no request is
			// sent.
			if( ! Game.User.IsEnoughMoney(needMoney)) {
				ConfirmWindow.GenerateOK(
					Localization.Get("ParadeManneriReduceWindow.NotEnoughMoney"));
				return;
			}

			Game.User.ParadeBundle.ReduceManneri(member)
				.WithLock (UIManager.LockType.Transparent)
				.Done (__ => {
					// Balance and icon change only after success: with needMoney 500 the icon
					// shows -500 and Money drops by 500.
					SingletonBehaviour<IconLauncher>.Instance.CreateFallMoneyIcon(Vector3.zero, -needMoney);
					Game.User.Money -= needMoney;
					onReduce.Invoke ();
					Close();
				})
				.Conflict(__ => {
					Close();
				})
				.Conflict(onConflict)
				.AddTo(this);
		};
	}
}
