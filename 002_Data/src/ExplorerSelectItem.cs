/*
 * Tool-use checkbox for each explorer on an avatar selection row. It keeps isUseItemCheck, the
 * toggle and explorerModel.useTool in step. When a tool is checked for an unselected avatar, it
 * uses the AvatarSelectItem on the same object to select that avatar.
 */
using System;
using UnityEngine;

public class ExplorerSelectItem : MonoBehaviour
{
	[SerializeField]
	private GameObject checkIcon;
	[SerializeField]
	private UIToggle checkIconToggle;
	[SerializeField]
	private UI2DSprite useItemIcon;

	private bool isUseItemCheck;
	private FacilityModel.Explorer explorerModel;
	private AvatarSelectItem selectItem;

	public Action<bool> onCheckBox;

	public void Initialize(FacilityModel.Explorer explorerModel,Sprite useItemSprite)
	{
		this.explorerModel = explorerModel;
		selectItem = base.gameObject.GetComponent<AvatarSelectItem>();
		this.useItemIcon.sprite2D = useItemSprite;
	}

	public void UpdateSelectIcon(FacilityModel.Explorer explorerModel)
	{
		this.explorerModel = explorerModel;
		this.isUseItemCheck = explorerModel.useTool;
		this.checkIconToggle.value = this.isUseItemCheck;
	}

	public void OnSelectQuestAvatar(bool isSelect)
	{
		if (!isSelect)
		{
			// Deselecting a checked avatar goes through OnCheckBox, so useTool is cleared and
			// onCheckBox listeners receive false.
			if (this.isUseItemCheck)
			{
				this.checkIconToggle.value = false;
				OnCheckBox();
			}
			this.isUseItemCheck = false;
		}
	}

	public void OnCheckBox()
	{
		if (this.isUseItemCheck)
		{
			this.isUseItemCheck = false;
		}
		else
		{
			// Checking an unselected avatar first tries the row's tap handler. If the avatar is
			// still unselected afterwards, nothing changes and no listener is called.
			if (!this.selectItem.IsSelect)
			{
				if (this.selectItem.onTap != null)
				{
					this.selectItem.onTap(this.selectItem);
				}
				if (!this.selectItem.IsSelect)
				{
					return;
				}
			}
			this.isUseItemCheck = true;
		}
		this.checkIconToggle.value = this.isUseItemCheck;
		this.explorerModel.useTool = this.isUseItemCheck;
		if (this.onCheckBox != null)
		{
			this.onCheckBox(isUseItemCheck);
		}
	}

}
