/*
 * Facility info popup showing name, shop description and footprint. Update re-places it every
 * frame at the target's position in the parent's space plus offset, and does nothing while no
 * target is set.
 */
using UnityEngine;
using Model;

public class FacilityDetailUI : BaseUI
{
	[SerializeField]
	private UILabel nameLabel;

	[SerializeField]
	private UILabel descriptionLabel;

	[SerializeField]
	private UILabel facilitySizeLabel;

	private Transform target;
	private Vector3 offset;

	public void Initialize(MstFacility mstFacility, Transform target, Vector3 offset)
	{
		this.target = target;
		this.offset = offset;

		var facility = MstFacility.FindByID(mstFacility.Id);
		nameLabel.text = facility.Name;
		descriptionLabel.text = MstShop.FindByFacilityID(facility.Id).Description;
		// Footprint as U by V, e.g. sizes 2 and 3 read "2x3".
		facilitySizeLabel.text = string.Format("{0}x{1}", facility.SizeU, facility.SizeV);
	}

	private void ApplyPosition()
	{
		if(target == null)
		{
			return;
		}

		Vector3 targetLocalPos = transform.parent.InverseTransformPoint(target.position);
		targetLocalPos += offset;
		transform.localPosition = targetLocalPos;
	}

	private void Update()
	{
		ApplyPosition();
	}
}
