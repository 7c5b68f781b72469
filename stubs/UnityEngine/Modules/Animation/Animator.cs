// Stand-in for UnityEngine.Animator (Unity engine): no controller data, so parameters are absent (setters do nothing,
// getters answer the default, as Unity does for parameters a controller lacks); Play/CrossFade set the current state.
// The animation events of the clip a trigger starts (controller data) may be given in prefab JSON:
// "m_TriggerEvents": [{"trigger": "win", "time": 1, "function": "CurrentAnimationEnded"}] (time 0: at once);
// {"trigger": "fail", "setBool": "fail_exit"}: the clip's behaviour sets that bool (true until the script sets it false).
// So may its entry state (full path), the current state until Play/CrossFade: "m_EntryState": "Base.idle".
// An event with the trigger "" belongs to the default state's clip, which plays whenever the Animator is enabled.
// A clip may move its object: {"trigger": "go", "move": [20, 0, 0]} drives it by that local velocity (units a second)
// until another trigger's clip moves it (a "move" of [0, 0, 0] stops it); a trigger ending in "*" matches by prefix.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;
using System.Text;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		private readonly Dictionary<int, AnimatorStateInfo> _states = new Dictionary<int, AnimatorStateInfo>();
		private readonly Dictionary<int, float> _layerWeights = new Dictionary<int, float>();

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;
		public bool applyRootMotion { get; set; }
		public bool keepAnimatorControllerStateOnDisable { get; set; }
		public int layerCount { get { return runtimeAnimatorController == null ? 0 : 1; } }
		public bool isInitialized { get { return runtimeAnimatorController != null; } }

		// Parameters: the stand-in controller declares none, so these behave as for a missing parameter.
		[Serializable]
		public class TriggerEvent
		{
			public string trigger;
			public float time;
			public string function;
			public string setBool;
			public float[] move;

			public bool Matches(string name)
			{
				return trigger == name || trigger != null && trigger.EndsWith("*") && name.StartsWith(trigger.TrimEnd('*'));
			}
		}

		[SerializeField] private List<TriggerEvent> m_TriggerEvents = new List<TriggerEvent>();
		[SerializeField] private string m_EntryState;
		private readonly HashSet<string> _setBools = new HashSet<string>();
		private Vector3 _move;

		private void OnEnable() { SetTrigger(""); }

		private void Update()
		{
			if (_move != Vector3.zero)
				transform.localPosition += _move * (speed * Time.deltaTime);
		}

		// Unity calls an animation event's function on every script of the object that has it.
		public void SetTrigger(string name)
		{
			foreach (TriggerEvent e in m_TriggerEvents)
				if (e.Matches(name) && e.move != null)
					_move = new Vector3(e.move[0], e.move[1], e.move[2]);
				else if (e.Matches(name) && e.setBool != null)
					_setBools.Add(e.setBool);
				else if (e.Matches(name))
					foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
						if (Lifecycle.FindMethod(mb.GetType(), e.function, 0) != null && e.time <= 0f)
							Lifecycle.Invoke(mb, Lifecycle.FindMethod(mb.GetType(), e.function, 0), null);
						else if (Lifecycle.FindMethod(mb.GetType(), e.function, 0) != null)
							Scheduler.AddInvoke(mb, e.function, e.time, -1f);
		}
		public void SetTrigger(int id) { }
		public void ResetTrigger(string name) { }
		public void ResetTrigger(int id) { }
		public void SetBool(string name, bool value) { if (!value) _setBools.Remove(name); }
		public void SetBool(int id, bool value) { }
		public void SetInteger(string name, int value) { }
		public void SetInteger(int id, int value) { }
		public void SetFloat(string name, float value) { }
		public void SetFloat(int id, float value) { }
		public void SetFloat(string name, float value, float dampTime, float deltaTime) { }
		public bool GetBool(string name) { return _setBools.Contains(name); }
		public bool GetBool(int id) { return false; }
		public int GetInteger(string name) { return 0; }
		public int GetInteger(int id) { return 0; }
		public float GetFloat(string name) { return 0f; }
		public float GetFloat(int id) { return 0f; }

		public int GetLayerIndex(string layerName)
		{
			return layerName == "Base Layer" && runtimeAnimatorController != null ? 0 : -1;
		}

		public void SetLayerWeight(int layerIndex, float weight)
		{
			if (layerIndex >= 0)
				_layerWeights[layerIndex] = weight;
		}

		public float GetLayerWeight(int layerIndex)
		{
			float weight;
			if (_layerWeights.TryGetValue(layerIndex, out weight))
				return weight;
			return layerIndex == 0 ? 1f : 0f;
		}

		public bool HasState(int layerIndex, int stateID) { return false; }
		public bool IsInTransition(int layerIndex) { return false; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			AnimatorStateInfo info;
			if (_states.TryGetValue(layerIndex < 0 ? 0 : layerIndex, out info))
				return info;
			if (string.IsNullOrEmpty(m_EntryState))
				return default(AnimatorStateInfo);
			SetState(m_EntryState, layerIndex);
			return _states[layerIndex < 0 ? 0 : layerIndex];
		}

		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return default(AnimatorStateInfo); }

		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) { return new AnimatorClipInfo[0]; }

		public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
		public void Play(string stateName, int layer, float normalizedTime) { SetState(stateName, layer); }
		public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }
		public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity); }
		public void Play(int stateNameHash, int layer, float normalizedTime) { SetState(stateNameHash, stateNameHash, layer); }

		public void CrossFade(string stateName, float normalizedTransitionDuration) { SetState(stateName, -1); }
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) { SetState(stateName, layer); }
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) { SetState(stateName, layer); }
		public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) { SetState(stateHashName, stateHashName, layer); }
		public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration) { SetState(stateName, -1); }
		public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer) { SetState(stateName, layer); }

		public void Rebind()
		{
			_states.Clear();
			_layerWeights.Clear();
		}

		public void Update(float deltaTime) { }

		// IK: nothing to pose.
		public void SetLookAtPosition(Vector3 lookAtPosition) { }
		public void SetLookAtWeight(float weight) { }
		public void SetLookAtWeight(float weight, float bodyWeight, float headWeight, float eyesWeight, float clampWeight) { }

		private void SetState(string stateName, int layer)
		{
			if (stateName == null)
				return;
			string fullPath = stateName.IndexOf('.') >= 0 ? stateName : "Base Layer." + stateName;
			string shortName = stateName.Substring(stateName.LastIndexOf('.') + 1);
			SetState(StringToHash(shortName), StringToHash(fullPath), layer);
		}

		private void SetState(int shortHash, int fullHash, int layer)
		{
			_states[layer < 0 ? 0 : layer] = new AnimatorStateInfo(shortHash, fullHash, speed);
		}

		// Unity hashes names with CRC-32.
		public static int StringToHash(string name)
		{
			if (name == null)
				return 0;
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			return unchecked((int)~crc);
		}
	}
}
