/*
 * Base for the settings components: Setup runs the virtual ApplySettings chain. In that chain each
 * subclass calls its base first and then adds its own changes to characterRoot. The serializable
 * nested classes hold inspector values, and applying them overwrites a target transform's local
 * position or local scale.
 */
using UnityEngine;

public abstract class CharacterSettingsBase : MonoBehaviour 
{
	[SerializeField] protected GameObject characterRoot;
	[System.Serializable]
	protected class PositionSetting
	{
		public Transform target;
		public Vector3 position;

		public void Apply()
		{
			target.localPosition = this.position;
		}
	}
	[System.Serializable]
	protected class ScaleSetting
	{
		public Transform target;
		public Vector3 scale = Vector3.one;

		public void Apply()
		{
			target.localScale = this.scale;
		}
	}
	[System.Serializable]
	protected class BabySetting
	{
		[SerializeField] ScaleSetting 		boneHead;
		[SerializeField] PositionSetting	boneEmoEf00;
		[SerializeField] PositionSetting	boneEmoEf01;
		[SerializeField] PositionSetting	boneEmoEf02;

		public void Apply()
		{
			this.boneHead.Apply();
			this.boneEmoEf00.Apply();
			this.boneEmoEf01.Apply();
			this.boneEmoEf02.Apply();
		}
	}


	
	#region public method
	public void Setup()
	{
		this.ApplySettings();
	}
	#endregion

	#region Settings
	protected virtual void ApplySettings()
	{
		
	}
	#endregion
}
