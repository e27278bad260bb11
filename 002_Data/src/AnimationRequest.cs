/*
 * Describes which animation state a character should play: a state name, an optional override
 * name, a variation index and a start point in normalized time. float.NegativeInfinity is the
 * default start value throughout. Every public constructor funnels into one private four-argument
 * constructor, which fills in null, 0 or negative infinity for whatever the caller did not pass.
 * The nested Avatar and Parade classes are factories of preset names: Avatar presets take an
 * override name, and Parade presets take a variation index and a start time. Parade.FromEmotion
 * maps a ParadeNobleModel.Emotion to one of the Parade presets.
 */
using UnityEngine;

public struct AnimationRequest 
{
	public string name;
	public string overrideName;
	public int variationIndex;
	public float startNormalizedTime;

	/// <summary>
	/// With no start time given, the start defaults to float.NegativeInfinity, the same default
	/// every overload below passes on.
	/// </summary>
	public AnimationRequest(string name) : this(name, float.NegativeInfinity) { }
	public AnimationRequest(string name, float startNormalizedTime) : this(name, null, 0, startNormalizedTime) { }
	/// <summary>
	/// Overloads taking an overrideName always leave variationIndex at 0, and those taking an index
	/// always leave overrideName null, so no public constructor sets both.
	/// </summary>
	public AnimationRequest(string name, string overrideName) : this(name, overrideName, float.NegativeInfinity) { }
	public AnimationRequest(string name, string overrideName, float startNormalizedTime) : this(name, overrideName, 0, startNormalizedTime) { }
	public AnimationRequest(string name, int index)   : this(name, null , index, float.NegativeInfinity) { }
	public AnimationRequest(string name, int index, float startNormalizedTime) : this(name, null, index, startNormalizedTime) { }
	/// <summary>
	/// Private, so every request is built through the overloads above; this is the single place
	/// where the fields are assigned.
	/// </summary>
	AnimationRequest (string name, string overrideName, int index, float startNormalizedTime)
	{
		this.name = name;
		this.overrideName = overrideName;
		this.variationIndex = index;
		this.startNormalizedTime = startNormalizedTime;
	}

	/// <summary>
	/// Gives name "Idle", a null override, variation 0 and a start of negative infinity.
	/// </summary>
	public static AnimationRequest Idle()
	{
		return Idle(float.NegativeInfinity);
	}

	public static AnimationRequest Idle(float startNormalizedTime)
	{
		return new AnimationRequest("Idle", startNormalizedTime);
	}




	public class Avatar
	{
		/// <summary>
		/// Avatar presets pass the override name through unchanged. A null or empty override is
		/// what makes NGUIAvatarControl.ChangeAnimation reset the animator instead of swapping
		/// controllers.
		/// </summary>
		public static AnimationRequest Idle(string overrideName = null)
		{
			return new AnimationRequest("Idle", overrideName);
		}
		public static AnimationRequest Walk(string overrideName = null)
		{
			return new AnimationRequest("Walk", overrideName);
		}
		public static AnimationRequest Totter(string overrideName = null)
		{
			return new AnimationRequest("Totter", overrideName);
		}
		/// <summary>
		/// Working, Working2 and Working3 map to the state names FacilityAction, FacilityAction2
		/// and FacilityAction3, not to their method names.
		/// </summary>
		public static AnimationRequest Working(string overrideName = null)
		{
			return new AnimationRequest("FacilityAction", overrideName);
		}

		public static AnimationRequest Working2(string overrideName = null)
		{
			return new AnimationRequest("FacilityAction2", overrideName);
		}

		public static AnimationRequest Working3(string overrideName = null)
		{
			return new AnimationRequest("FacilityAction3", overrideName);
		}

		public static AnimationRequest Sleep(string overrideName = null)
		{
			return new AnimationRequest("Sleep", overrideName);
		}

		public static AnimationRequest Happy(string overrideName = null)
		{
			return new AnimationRequest("Happy", overrideName);
		}

		public static AnimationRequest Tired(string overrideName = null)
		{
			return new AnimationRequest("Tired", overrideName);
		}

		public static AnimationRequest Hate(string overrideName = null)
		{
			return new AnimationRequest("Hate", overrideName);
		}

		public static AnimationRequest Skillful(string overrideName = null)
		{
			return new AnimationRequest("Skillful", overrideName);
		}

		public static AnimationRequest Unskillful(string overrideName = null)
		{
			return new AnimationRequest("Unskillful", overrideName);
		}

		public static AnimationRequest VeryUnskillful(string overrideName = null)
		{
			return new AnimationRequest("VeryUnskillful", overrideName);
		}
	}

	public class Parade
	{
		/// <summary>
		/// Parade presets pick a variation by index instead of an override; called with defaults,
		/// Idle() gives index 0 and a start of negative infinity.
		/// </summary>
		public static AnimationRequest Idle(int index = 0, float startNormalizedTime = float.NegativeInfinity)
		{
			return new AnimationRequest("Idle", index, startNormalizedTime);
		}

		public static AnimationRequest Hate(int index = 0, float startNormalizedTime = float.NegativeInfinity)
		{
			return new AnimationRequest("Hate", index, startNormalizedTime);
		}

		public static AnimationRequest Happy(int index = 0, float startNormalizedTime = float.NegativeInfinity)
		{
			return new AnimationRequest("Happy", index, startNormalizedTime);
		}

		public static AnimationRequest MoveIdle(int index = 0, float startNormalizedTime = float.NegativeInfinity)
		{
			return new AnimationRequest("MoveIdle", index, startNormalizedTime);
		}

		public static AnimationRequest MoveHate(int index = 0, float startNormalizedTime = float.NegativeInfinity)
		{
			return new AnimationRequest("MoveHate", index, startNormalizedTime);
		}

		public static AnimationRequest MoveHappy(int index = 0, float startNormalizedTime = float.NegativeInfinity)
		{
			return new AnimationRequest("MoveHappy", index, startNormalizedTime);
		}
		
		
		/// <summary>
		/// Angry1, Angry2 and Angry3 all use the Hate state and differ only by variation index 0, 1
		/// and 2. Happy and Normal use variation 0, and any other emotion value falls back to Idle.
		/// </summary>
		public static AnimationRequest FromEmotion(ParadeNobleModel.Emotion emotion)
		{
			switch(emotion)
			{
				case ParadeNobleModel.Emotion.Happy: return Happy();
				case ParadeNobleModel.Emotion.Normal: return Idle();
				case ParadeNobleModel.Emotion.Angry1: return Hate(0);
				case ParadeNobleModel.Emotion.Angry2: return Hate(1);
				case ParadeNobleModel.Emotion.Angry3: return Hate(2);
				default: return Idle();
			}
		}
	}
}
