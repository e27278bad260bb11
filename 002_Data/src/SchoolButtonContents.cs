/*
 * Inspector-serialized bundle of a skill type with its button, active and disabled sprites and
 * label.
 */
using System;
using UnityEngine;

[Serializable]
public class SchoolButtonContents {
	public Skill.Type skillType;
	public UIButton button;
	public GameObject activeSprite;
	public GameObject disableSprite;
	public UILabel label;
}
