/*
 * Plays a scroll sound once when the object moves farther than moveLimit in local space within one
 * frame, and allows it again only after a frame with no movement.
 */
using UnityEngine;

public class UIScrollSe : MonoBehaviour
{
    [SerializeField] float moveLimit = 10;

	private Vector3 beforPosition = new Vector3(0,0,0);
	private bool seOnFlg = true;
	public string audioClip = "se_common_scroll";

	void Start()
	{
		beforPosition = transform.localPosition;
	}

	void Update()
	{
		if(moveLimit < Vector3.Distance(transform.localPosition,beforPosition))
		{
			if(seOnFlg)
			{
				SingletonBehaviour<SoundManager>.Instance.PlaySound(audioClip, -1);
				//オンから遷移してしまう時はfalse
				seOnFlg = false;
			}
		}
		else if( Vector3.Distance(transform.localPosition,beforPosition) == 0 )
		{
			seOnFlg = true;
		}

		beforPosition = transform.localPosition;
	}
}
