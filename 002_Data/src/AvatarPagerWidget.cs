/*
 * Shows an avatar's place in a list as a 1-based index and a total, redrawn whenever Current is
 * set.
 */
using UnityEngine;
using System.Collections.Generic;

public class AvatarPagerWidget : MonoBehaviour
{
	[SerializeField] private UILabel totalLabel;
	[SerializeField] private UILabel currentLabel;

	private AvatarModel current;
	private List<AvatarModel> collection;

	public void Initialize(AvatarModel current, List<AvatarModel> collection)
	{
		this.current = current;
		this.collection = collection;

		UpdateView();
	}

	public AvatarModel Current
	{
		get
		{
			return current;
		}

		set
		{
			current = value;
			UpdateView();
		}
	}

	private void UpdateView()
	{
		totalLabel.text = "/ " + collection.Count.ToString() + Localization.Get("AvatarDetailView.PersonNumbers");
		int index = collection.IndexOf(current);
		// IndexOf is 0-based, so the third avatar shows 3; an avatar not in the list gives -1 and
		// shows 0.
		currentLabel.text = (index + 1).ToString();
	}
}
