/*
 * Picks dialogue lines for the parade knight and nobles. Each public method gathers three
 * candidate word keys for the current state and resolves each through FindNobleWordMessage, which
 * searches ParadeManager's noble words at the user's rank or a lower one. It then picks one line
 * at random with Sample and fills its placeholders through FormatedMessage. NobleName turns a
 * noble type into the name used for lookup, and treats None as Knight.
 */
using System.Collections.Generic;


using UniLinq;

using UnityEngine;

public class ParadeNobleDecorator
{
	public static string CanNotReduceDemandMessage(ParadeNobleModel noble)
	{
		string nobleName = NobleName(noble.NobleType);
		// An unmapped noble type returns null before any word lookup is made.
		if (string.IsNullOrEmpty(nobleName)) { return null; }

		return FindNobleWordMessage(nobleName, "CanNotReduce");
	}

	public static string CanNotChangeDemandMessage(ParadeNobleModel noble)
	{
		string nobleName = NobleName(noble.NobleType);
		if (string.IsNullOrEmpty(nobleName)) { return null; }

		return FindNobleWordMessage(nobleName, "CanNotChange");
	}

	public static string KnightEmotionalMessage(ParadeModel parade)
	{
		List<string> messages = new List<string>();
		// Knight lines use a fixed name, so no noble model is needed.
		string nobleName = "Knight";
		// A null parade is treated like a finished one, so the not-holding lines are offered.
		if (parade == null || parade.IsFinished) {
			messages.Add(FindNobleWordMessage(nobleName, "NonHolding1"));
			messages.Add(FindNobleWordMessage(nobleName, "NonHolding2"));
			messages.Add(FindNobleWordMessage(nobleName, "NonHolding3"));
		} else if (!parade.CanStart) {
			messages.Add(FindNobleWordMessage(nobleName, "Collecting1"));
			messages.Add(FindNobleWordMessage(nobleName, "Collecting2"));
			messages.Add(FindNobleWordMessage(nobleName, "Collecting3"));
		} else {
			messages.Add(FindNobleWordMessage(nobleName, "Collected1"));
			messages.Add(FindNobleWordMessage(nobleName, "Collected2"));
			messages.Add(FindNobleWordMessage(nobleName, "Collected3"));
		}

		// No noble is passed, so a sampled line containing {0} makes FormatedMessage return null.
		return FormatedMessage(messages.Sample());
	}

	public static string NobleEmotionalMessage(ParadeNobleModel noble)
	{
		var demand = noble == null ? null : noble.Demand;
		if (noble == null || demand == null) { return null; }

		List<string> messages = new List<string>();
		string nobleName = NobleName(noble.NobleType);
		if (string.IsNullOrEmpty(nobleName)) { return null; }

		// Anger outranks completion. An anger level outside 1 to 6 adds no candidates, so the
		// method returns null below.
		if (noble.IsAngry) {
			switch (noble.CurrentAngryLevel)
			{ 
			case 1:
				messages.Add(FindNobleWordMessage(nobleName, "Angry1.1"));
				messages.Add(FindNobleWordMessage(nobleName, "Angry1.2"));
				messages.Add(FindNobleWordMessage(nobleName, "Angry1.3"));
				break;
			case 2:
				messages.Add(FindNobleWordMessage(nobleName, "Angry2.1"));
				messages.Add(FindNobleWordMessage(nobleName, "Angry2.2"));
				messages.Add(FindNobleWordMessage(nobleName, "Angry2.3"));
				break;
			case 3:
				messages.Add(FindNobleWordMessage(nobleName, "Angry3.1"));
				messages.Add(FindNobleWordMessage(nobleName, "Angry3.2"));
				messages.Add(FindNobleWordMessage(nobleName, "Angry3.3"));
				break;
			case 4:
				messages.Add(FindNobleWordMessage(nobleName, "Angry4.1"));
				messages.Add(FindNobleWordMessage(nobleName, "Angry4.2"));
				messages.Add(FindNobleWordMessage(nobleName, "Angry4.3"));
				break;
			case 5:
				messages.Add(FindNobleWordMessage(nobleName, "Angry5.1"));
				messages.Add(FindNobleWordMessage(nobleName, "Angry5.2"));
				messages.Add(FindNobleWordMessage(nobleName, "Angry5.3"));
				break;
			case 6:
				messages.Add(FindNobleWordMessage(nobleName, "Angry6.1"));
				messages.Add(FindNobleWordMessage(nobleName, "Angry6.2"));
				messages.Add(FindNobleWordMessage(nobleName, "Angry6.3"));
				break;
			}
		} else if (demand.IsCompleted) {
			messages.Add(FindNobleWordMessage(nobleName, "Completed1"));
			messages.Add(FindNobleWordMessage(nobleName, "Completed2"));
			messages.Add(FindNobleWordMessage(nobleName, "Completed3"));
		} else {
			messages.Add(FindNobleWordMessage(nobleName, "Normal1"));
			messages.Add(FindNobleWordMessage(nobleName, "Normal2"));
			messages.Add(FindNobleWordMessage(nobleName, "Normal3"));
		}

		// The list is empty only when an anger level outside 1 to 6 fell through the switch.
		if (messages.Count<=0) { return null; }

		return FormatedMessage(messages.Sample(), noble);
	}

	static string FindNobleWordMessage(string nobleName, string key)
	{
		var words = ParadeManager.Instance.NobleWordsData.paradeNobleWords;

		var ranks = words.Select(nw => nw.Rank);
		// The search starts at the user's level, clamped into the range of ranks present; e.g.
		// ranks 1 to 10 and user level 15 start at 10.
		int rank = Mathf.Clamp(Game.User.Rank.Level, ranks.Min(), ranks.Max());

		ParadeNobleWord nobleWord = null;
		// The search steps down one rank per pass until a word matches. With a start rank of 3 and
		// no match at 3, a match at 2 is used. After rank 1 is tried, rank drops to 0 and the loop
		// stops.
		while (nobleWord == null)
		{
			nobleWord = words.Find(w=>w.IsMatch(nobleName, key, rank));
			rank--;

			if (rank <= 0 && nobleWord == null) { break; }
		}

		// No match gives an empty string, not null, so a caller's sampled line may be empty;
		// FormatedMessage returns such a line unchanged.
		if (nobleWord == null) { return string.Empty; }
		return nobleWord.Description;
	}

	static string NobleName(ParadeNobleType nobleType)
	{
		if (nobleType == ParadeNobleType.None) {
			return "Knight";
		} else if (nobleType == ParadeNobleType.Minister) {
			return "Minister";
		} else if (nobleType == ParadeNobleType.Princess) {
			return "Princess";
		} else if (nobleType == ParadeNobleType.Prince) {
			return "Prince";
		} else if (nobleType == ParadeNobleType.Prince2) {
			return "Prince2";
		} else if (nobleType == ParadeNobleType.Queen) {
			return "Queen";
		} else if (nobleType == ParadeNobleType.King) {
			return "King";
		}
		// Any other type gives null, which makes the public noble methods return null.
		return null;
	}

	public static string FormatedMessage(string message, ParadeNobleModel noble = null)
	{
		// Slot 0 holds the demanded item or costume name and slot 1 holds the user's rank category
		// name, both as format arguments.
		List<string> table = new List<string>();
		table.Add(string.Empty);
		// Filling {0} needs both a noble and its demand; a message that asks for it without them
		// returns null.
		if (message.Contains("{0}")) {
			if (noble == null) { return null; }

			ParadeNobleDemandModel demand = noble.Demand;
			if (demand == null) { return null; }

            // IsItem decides whether the name comes from the item master or the costume master.
            table[0] = demand.IsItem ? demand.MstItem.Name : demand.MstCostume.Name;
        }
		table.Add(string.Empty);
		if (message.Contains("{1}")) {
			table[1] = MstRankDecorator.CategoryName(Game.User.Rank);
		}
        // With both slots empty the message is returned as is, and string.Format is skipped.
        if(table.All(p=>string.IsNullOrEmpty(p))) { return message; }

        // Both slots are always passed, so a message may use {0}, {1} or both.
        return string.Format(message, table.ToArray());
    }
}
