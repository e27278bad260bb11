/*
 * Describes what a tutorial step points at and resolves it to a GameObject: a facility found by
 * category and index, or a lazily created placeholder for a grid position. None and FieldObject
 * resolve to null. Cleanup destroys the placeholder.
 */
using UnityEngine;
using System;

namespace Tutorial
{
	[Serializable]
	public class Target
	{
		public enum Type
		{
			None,
			FieldObject,
			Facility,
			UV
		}

		public Type type;
		public string tag;
		public Model.FacilityCategory facility;
		public int facilityIndex;
		public GridUV uv;

		private GameObject dummyTargetObject;

		public GameObject GetObject(){
			if( type == Target.Type.Facility ){
				return FindGameObject(facility, facilityIndex);
			}
			else if( type == Target.Type.FieldObject ){
				return null;
			}
			else if ( type == Target.Type.UV ) {
				return GetDummyUVObject();
			}
			return null;
		}

		public static GameObject FindGameObject(Model.FacilityCategory category, int index=0){
			var targets = SingletonBehaviour<FacilityManager>.Instance.FindAll(f => f.MstData.Category == category);
			// Sorting by model Id makes the index stable, e.g. index 0 is the facility of that
			// category with the smallest Id.
			targets.Sort((l, r) => l.Model.Id.CompareTo(r.Model.Id));
			return targets[index].gameObject;
		}

		private GameObject GetDummyUVObject()
		{
			// Created once per Target and then reused; the grid point is set only at creation, so
			// a later change to uv does not move it.
			if (dummyTargetObject == null) {
				dummyTargetObject = new GameObject("TutorialTarget");
				var fieldTarget = dummyTargetObject.AddComponent<TutorialFieldTarget>();
				fieldTarget.SetGridPoint(uv);
			}
			return dummyTargetObject;
		}

		public void Cleanup()
		{
			if (dummyTargetObject != null) {
				UnityEngine.Object.Destroy(dummyTargetObject);
			}
		}
	}
}
