// Stands in for UnityEngine.Animator: keeps the state it is put in and the parameters it is given. Play changes the
// state at once; a trigger that the controller has a transition for is taken on a later frame, while the animator is
// enabled on an active object; the events of the clip that the controller's state plays fire as its time passes them,
// and once the state has played, the controller's transition on exit time takes it to the next.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class Animator : Behaviour, ILifeCycle
	{
		// Every state lasts this long: a state with no clip lasts one second in Unity.
		const float StateLength = 1f;

		static readonly Dictionary<int, string> hashedNames = new Dictionary<int, string>();

		readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
		readonly Dictionary<int, int> m_Ints = new Dictionary<int, int>();
		readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
		readonly Dictionary<Type, StateMachineBehaviour> m_Behaviours = new Dictionary<Type, StateMachineBehaviour>();
		// The triggers set, in order, with the frame each was set on.
		readonly List<KeyValuePair<int, int>> m_Triggers = new List<KeyValuePair<int, int>>();
		int m_FullPathHash;
		int m_ShortNameHash;
		float m_StateTime;
		float m_LastTime;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;
		public AnimatorCullingMode cullingMode { get; set; } = AnimatorCullingMode.AlwaysAnimate;

		// Set up once it has a controller and its object is active.
		public bool isInitialized
		{
			get { return runtimeAnimatorController != null && gameObject.activeInHierarchy; }
		}

		// A CRC-32 of the name; the names are remembered so a state played by hash still answers IsName.
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name ?? "")) {
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
			}
			int hash = (int)(crc ^ 0xFFFFFFFFu);
			lock (hashedNames) hashedNames[hash] = name;
			return hash;
		}

		// The enabled animators, which advance every frame.
		static readonly List<Animator> s_Enabled = new List<Animator>();

		void ILifeCycle.OnMessage(string message)
		{
			if (message == "OnEnable") {
				m_LastTime = Time.time;
				if (!s_Enabled.Contains(this)) s_Enabled.Add(this);
			} else if (message == "OnDisable") {
				m_StateTime += (Time.time - m_LastTime) * speed;
				m_LastTime = Time.time;
				s_Enabled.Remove(this);
			}
		}

		// Each frame after the scripts' Update, as Unity's animation update: the states' times run and their clips'
		// events fire.
		internal static void UpdateAll()
		{
			s_Enabled.RemoveAll(a => a == null);
			foreach (var animator in s_Enabled.ToArray())
				if (animator != null) animator.Advance();
		}

		// The state's time runs with the frame loop while the animator is enabled on an active object; a controller
		// with states starts in its first; the events of the state's clip between the last time and now fire.
		void Advance()
		{
			if (isActiveAndEnabled && runtimeAnimatorController != null && m_FullPathHash == 0 && runtimeAnimatorController.m_States.Count > 0) {
				Go(runtimeAnimatorController.m_States[0].Key);
				m_LastTime = Time.time;
			}
			float from = m_StateTime;
			if (isActiveAndEnabled) m_StateTime += (Time.time - m_LastTime) * speed;
			m_LastTime = Time.time;
			if (isActiveAndEnabled && runtimeAnimatorController != null) {
				Fire(from, m_StateTime);
				Exit();
				Transit();
			}
		}

		// A state that has played through goes on to the state that the controller's transition on exit time names.
		void Exit()
		{
			string next;
			if (m_StateTime >= StateLength && runtimeAnimatorController.m_Exits.TryGetValue(m_FullPathHash, out next))
				Go(next);
		}

		void Go(string full)
		{
			m_FullPathHash = StringToHash(full);
			m_ShortNameHash = StringToHash(full.Substring(full.LastIndexOf('.') + 1));
			m_StateTime = 0f;
		}

		void Fire(float from, float to)
		{
			foreach (var state in runtimeAnimatorController.m_States) {
				if (StringToHash(state.Key) != m_FullPathHash || state.Value == null) continue;
				foreach (var e in state.Value.events)
					if (from < e.time && e.time <= to) gameObject.SendMessage(e.functionName);
			}
		}

		// The first trigger set on an earlier frame that the controller has a transition for is used up, and its state
		// entered (one that is the current state already is used up and changes nothing).
		void Transit()
		{
			foreach (var trigger in m_Triggers) {
				if (trigger.Value >= Time.frameCount) break;
				foreach (var transition in runtimeAnimatorController.m_Transitions) {
					if (transition.Key != trigger.Key) continue;
					ResetTrigger(trigger.Key);
					string full = transition.Value;
					if (StringToHash(full) != m_FullPathHash) Go(full);
					return;
				}
			}
		}

		// The controller's states are not here: any state can be played once there is a controller.
		public bool HasState(int layerIndex, int stateID)
		{
			return runtimeAnimatorController != null;
		}

		public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }

		// A null name names no state: nothing plays (Unity warns that the state could not be found).
		public void Play(string stateName, int layer, float normalizedTime)
		{
			if (stateName == null) return;
			string full = stateName.Contains(".") ? stateName : "Base Layer." + stateName;
			string shortName = full.Substring(full.LastIndexOf('.') + 1);
			Enter(StringToHash(full), StringToHash(shortName), normalizedTime);
		}

		public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }
		public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity); }

		// The hash of a full path ("Base Layer.Idle") or of a short name.
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			string name;
			lock (hashedNames) hashedNames.TryGetValue(stateNameHash, out name);
			if (name == null) {
				Enter(stateNameHash, stateNameHash, normalizedTime);
			} else if (name.Contains(".")) {
				Enter(stateNameHash, StringToHash(name.Substring(name.LastIndexOf('.') + 1)), normalizedTime);
			} else {
				Enter(StringToHash("Base Layer." + name), stateNameHash, normalizedTime);
			}
		}

		// With no transitions to blend, the state changes at once.
		public void CrossFade(string stateName, float transitionDuration)
		{
			Play(stateName, -1, 0f);
		}

		// Without a time given, a state that is already playing goes on.
		void Enter(int fullPathHash, int shortNameHash, float normalizedTime)
		{
			Advance();
			if (float.IsNegativeInfinity(normalizedTime)) {
				if (fullPathHash == m_FullPathHash) return;
				normalizedTime = 0f;
			}
			m_FullPathHash = fullPathHash;
			m_ShortNameHash = shortNameHash;
			m_StateTime = normalizedTime * StateLength;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Advance();
			return new AnimatorStateInfo(m_FullPathHash, m_ShortNameHash, m_StateTime / StateLength, StateLength, speed);
		}

		// Back to no state and no parameters set.
		public void Rebind()
		{
			m_Floats.Clear();
			m_Ints.Clear();
			m_Bools.Clear();
			m_Triggers.Clear();
			m_FullPathHash = 0;
			m_ShortNameHash = 0;
			m_StateTime = 0f;
			m_LastTime = Time.time;
		}

		// One instance of each behaviour type, made when first asked for.
		public T GetBehaviour<T>() where T : StateMachineBehaviour
		{
			StateMachineBehaviour b;
			if (!m_Behaviours.TryGetValue(typeof(T), out b) || b == null) {
				b = ScriptableObject.CreateInstance<T>();
				m_Behaviours[typeof(T)] = b;
			}
			return (T)b;
		}

		// A trigger stays set until a transition uses it up.
		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }

		public void SetTrigger(int id)
		{
			if (!GetBool(id)) m_Triggers.Add(new KeyValuePair<int, int>(id, Time.frameCount));
			m_Bools[id] = true;
		}

		public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }

		public void ResetTrigger(int id)
		{
			m_Triggers.RemoveAll(t => t.Key == id);
			m_Bools[id] = false;
		}

		public void SetBool(string name, bool value) { m_Bools[StringToHash(name)] = value; }
		public void SetBool(int id, bool value) { m_Bools[id] = value; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { bool v; return m_Bools.TryGetValue(id, out v) && v; }

		public void SetInteger(string name, int value) { m_Ints[StringToHash(name)] = value; }
		public void SetInteger(int id, int value) { m_Ints[id] = value; }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
		public int GetInteger(int id) { int v; return m_Ints.TryGetValue(id, out v) ? v : 0; }

		public void SetFloat(string name, float value) { m_Floats[StringToHash(name)] = value; }
		public void SetFloat(int id, float value) { m_Floats[id] = value; }
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public float GetFloat(int id) { float v; return m_Floats.TryGetValue(id, out v) ? v : 0f; }
	}
}
