/*
 * Holds serialized lines of text for parade nobles. Each line is identified by a noble name, a key
 * and a rank. The lines are kept as a list on a MonoBehaviour, so they can be edited in the Unity
 * inspector.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class ParadeNobleWord
{
	[SerializeField]
	private string nobleName;
	[SerializeField]
	private string key;
	[SerializeField]
	private int rank;
	[SerializeField]
	private string description;

	public ParadeNobleWord (string nobleName, string key, int rank, string description)
	{
		this.nobleName = nobleName;
		this.key = key;
		this.rank = rank;
		this.description = description;
	}

	public string NobleName { get { return nobleName; } }
	public string Key { get { return key; } }
	public int Rank { get { return rank; } }
	public string Description { get { return description; } }

	/// <summary>
	/// A match needs all three values to be equal. The string comparisons are ordinal and
	/// case-sensitive, and null matches only null.
	/// </summary>
	public bool IsMatch (string nobleName, string key, int rank)
	{
		if (this.nobleName != nobleName) {
			return false;
		}
		if (this.key != key) {
			return false;
		}
		if (this.rank != rank) {
			return false;
		}
		return true;
	}
}

public class ParadeNobleWordsData : MonoBehaviour
{
	public List<ParadeNobleWord> paradeNobleWords;
}
