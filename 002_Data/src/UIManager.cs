/*
 * Singleton that stacks UI screens in a root NavigationController, creates UI instances from
 * prefabs looked up by name in a UIDB, and keeps at most one screen-lock overlay. PresentUI
 * creates a UI, lets the caller configure it, then pushes it, and each push or pop is relayed to
 * OnUIOpen or OnUIClose. SingleAwake has to run before the other members, because every UI path
 * reads the database and controller it sets. Static helpers convert positions through the UI
 * camera.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIManager : SingletonBehaviour<UIManager>
{
	private UIDB uidb;
	private NavigationController navigationController;
	private ScreenLock screenLock;
	public Action<BaseUI> OnUIOpen;
	public Action<BaseUI> OnUIClose;

	public NavigationController RootNavigationController { get { return navigationController; } }
	public int UICount { get { return navigationController.Count; } }

	public Camera Camera { get { return UICamera.mainCamera; } }

	/// <summary>
	/// A lock exists exactly while screenLock holds a generated overlay; Unlock sets the field back
	/// to null.
	/// </summary>
	public bool IsLocked { get { return screenLock != null; } }

	public enum LockType
	{
		Normal,
		Transparent,
		Icon,
	}

	public override void SingleAwake()
	{
		uidb = SharedDB.Find<UIDB>();
		// Root controller with no parent; its push and pop events are forwarded to the public
		// listeners.
		navigationController = new NavigationController(null, NavigationController.NavigationType.Stack);
		navigationController.OnPushUI += OnPushUI;
		navigationController.OnPopUI += OnPopUI;
	}

	private void OnPushUI(BaseUI baseUI)
	{
		if (OnUIOpen != null)
		{
			OnUIOpen(baseUI);
		}
	}

	private void OnPopUI(BaseUI baseUI)
	{
		if (OnUIClose != null)
		{
			OnUIClose(baseUI);
		}
	}

	public void CloseAllUI()
	{
		// Pops one UI per pass until Count reaches zero, so each pop goes through the controller
		// and its event.
		while (UICount > 0)
		{
			navigationController.PopUI(true);
		}
	}

	public void Clear()
	{
		// Destroys the listed UI objects directly instead of popping them, then empties the list
		// and removes every listener.
		foreach (var ui in navigationController.UIs)
		{
			if (ui != null)
			{
				UnityEngine.Object.Destroy(ui.gameObject);
			}
		}
		// The lock overlay is created with GenerateUI and never pushed, so it is not in the list
		// and has to be closed separately.
		Unlock();
		navigationController.UIs.Clear();
		OnUIOpen = null;
		OnUIClose = null;
	}

	public BaseUI PresentUI(string name)
	{
		return PresentUI<BaseUI>(name);
	}

	public T PresentUI<T>() where T : BaseUI
	{
		return PresentUI<T>(typeof(T).Name);
	}

	public T PresentUI<T>(System.Action<T> willOpen) where T : BaseUI
	{
		return PresentUI<T>(typeof(T).Name, willOpen);
	}

	/// <summary>
	/// willOpen runs on the new instance before PushUI, so its setup is already in place when
	/// OnUIOpen fires.
	/// </summary>
	public T PresentUI<T>(string name, System.Action<T> willOpen = null) where T : BaseUI
	{
		var ui = GenerateUI<T>(name);
		if(willOpen != null)
		{
			willOpen(ui);
		}
		navigationController.PushUI(ui, true);
		return ui;
	}

	public BaseUI GenerateUI(string name)
	{
		return GenerateUI<BaseUI>(name);
	}

	public T GenerateUI<T>() where T : BaseUI
	{
		return GenerateUI<T>(typeof(T).Name);
	}

	/// <summary>
	/// The prefab is found by name. The generic overloads use the type's simple name, so
	/// GenerateUI&lt;ScreenLock&gt;() looks up "ScreenLock".
	/// </summary>
	public T GenerateUI<T>(string name) where T : BaseUI
	{
		var view = uidb.Find(name);

		return GenerateUI<T>(view);
	}

	public T GenerateUI<T>(Prefab prefab) where T : BaseUI
	{
		return GenerateUI<T>((GameObject)prefab);
	}

	public T GenerateUI<T>(GameObject prefab) where T : BaseUI
	{
		if(prefab == null)
		{
			Debug.LogError("UI Prefab is not found.");
			return null;
		}
		// New instances are parented under the UI camera's game object.
		return Util.InstantiateTo<T>(Camera.gameObject, prefab);
	}

	public void Lock(LockType type = LockType.Normal)
	{
		// Only one lock exists at a time: a second Lock call, even with another type, keeps the
		// first overlay.
		if(screenLock != null)
		{
			return;
		}
		switch (type)
		{
			case LockType.Normal:
				screenLock = GenerateUI<ScreenLock>("ScreenLock");
				break;
			case LockType.Transparent:
				screenLock = GenerateUI<ScreenLock>("ScreenLockTransparent");
				break;
			case LockType.Icon:
				screenLock = GenerateUI<ScreenLock>("ScreenLockIcon");
				break;
		}
	}

	public void Unlock()
	{
		if (screenLock == null)
		{
			return;
		}
		screenLock.Close();
		screenLock = null;
	}

	/// <summary>
	/// Set-only; the handler is dropped when no lock is active, so it has to be assigned after
	/// Lock.
	/// </summary>
	public Action OnTapScreenLock
	{
		set
		{
			if (screenLock == null)
			{
				return;
			}
			screenLock.onTap = value;
		}
	}

	public static Vector3 NGUILocalToNGUIWorld(Transform target)
	{
		Vector3 screenPos = SingletonBehaviour<UIManager>.Instance.Camera.WorldToScreenPoint(target.position);
		return SingletonBehaviour<UIManager>.Instance.Camera.ScreenToWorldPoint(screenPos);
	}

	public static Vector3 WorldToScreenPoint(Vector3 pos)
	{
		return SingletonBehaviour<UIManager>.Instance.Camera.WorldToScreenPoint(pos);
	}

	/// <summary>
	/// 画面上に投影したコーナーの座標を取得
	/// 説明：
	/// ワールドの座標をスクリーンの座標に変換した値を返す。
	/// </summary>
	public static List<Vector3> ScreenCorners(UIWidget widget)
	{
		// One screen point for each entry of worldCorners, in the same order.
		var list = new List<Vector3>();

		foreach (var corner in widget.worldCorners)
		{
			list.Add(WorldToScreenPoint(corner));
		}

		return list;
	}
}
