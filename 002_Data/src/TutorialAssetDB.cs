/*
 * Holds slide sets and animation prefabs for tutorial popups as a Unity asset. FindSlide logs an
 * error and returns null when no set matches, while FindAnimation matches on the prefab's
 * GameObject name and returns null without logging.
 */
using UnityEngine;
using Tutorial;
using System;
using System.Collections.Generic;

public class TutorialAssetDB : ScriptableObject
{
	[Serializable]
	public class Slide
	{
		public string name;
		public List<Prefab> list = new List<Prefab>();
	}

	public Slide[] slides;
	public Prefab[] animations;

	public List<Prefab> FindSlide(string name){
		Slide list = Array.Find(slides, (c) => c.name == name);
		if( list == null ){
			Debug.LogError("Not found Pages - " + name);
			return null;
		}
		return list.list;
	}

	public Prefab FindAnimation(string name){
		return Array.Find(animations, (c) => c.gameObject.name == name); 
	}

	public void ClearDB(){
		slides     = null;
		animations = null;
	}
}
