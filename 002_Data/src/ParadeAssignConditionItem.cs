using System.Collections.Generic;
using UnityEngine;

public partial class ParadeAssignConditionItem : MonoBehaviour
{
	private AvatarModel avatar;
	private List<EvtParadeReception> receptions;

	[SerializeField]
	private List<EvtParadeReception.ReceptionType> receptionTypeSequence;
	[SerializeField]
	private List<UILabel> reasonableLabels;
	[SerializeField]
	private List<GameObject> receptionTypes;

	/// <summary>
	/// 対応身分
	/// </summary>
	[SerializeField]
	private GameObject currentNobleType;

	[SerializeField]
	private ParadeFaceIcon faceIcon;
	
	public void Initialize(AvatarModel avatar, List<EvtParadeReception> receptions)
	{
		this.avatar = avatar;
		this.receptions = receptions;
	}

	public void Replace(AvatarModel avatar, List<EvtParadeReception> receptions)
	{
		Initialize(avatar, receptions);
		UpdateView();
	}
	
	/// <summary>
	/// 対応身分にするか
	/// </summary>
	public void SetCurrentNobleType()
	{
		currentNobleType.SetActive(true);
	}

	/// <summary>
	/// 対応接遇種別表示にする
	/// </summary>
	public void SetCurrentNobleReception(EvtParadeReception reception)
	{
		SetCurrentNobleReception(reception.nobleType, reception.receptionType);
	}

	/// <summary>
	/// 対応接遇種別表示にする
	/// </summary>
	public void SetCurrentNobleReception(ParadeNobleType nobleTyoe, EvtParadeReception.ReceptionType receptionType)
	{
		// Each item holds one noble's receptions, so a request for another noble is ignored;
		// receptions must not be empty here.
		if(nobleTyoe != receptions[0].nobleType)
		{
			// 対象のnobleTypeのConditionでないので終了
			return;
		}

		// receptionTypeSequence and receptionTypes are parallel lists set in the inspector; a type
		// missing from the sequence gives index -1.
		int index  = receptionTypeSequence.FindIndex(r => r == receptionType);

		receptionTypes[index].SetActive(true);
	}
	
	/// <summary>
	/// Items draw on Start; Replace redraws at once for items already running.
	/// </summary>
	private void Start()
	{
	  	UpdateView();
	}

	/// <summary>
	/// Shows the noble's face, and on each label the avatar's aptitude mark for the reception type
	/// at the same index of receptionTypeSequence; a type this noble lacks leaves its label empty.
	/// </summary>
	private void UpdateView()
	{
		if (receptions == null || receptions.Count == 0)
		{
			return;
		}
		faceIcon.Initialize(receptions[0].nobleType);

		for (int i = 0; i < receptionTypeSequence.Count && i < reasonableLabels.Count; i++)
		{
			var reception = receptions.Find(r => r.receptionType == receptionTypeSequence[i]);
			reasonableLabels[i].text = (reception != null && avatar != null) ? EvtParadeReceptionDecorator.AptitudeMark(reception, avatar) : string.Empty;
		}
	}
}
