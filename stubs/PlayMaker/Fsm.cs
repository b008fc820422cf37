// Stand-in for PlayMaker's PlayMakerFSM and Fsm (HutongGames asset, not rebuilt): named states built in code; entering a state calls its method on the owner (as SendMessage) and its actions' OnEnter; Event follows a transition.
using System.Collections.Generic;
using UnityEngine;
using HutongGames.PlayMaker;

public class PlayMakerFSM : MonoBehaviour {
	Fsm fsm;
	public Fsm Fsm { get { if (fsm == null) fsm = new Fsm { Owner = this }; return fsm; } }
	public string ActiveStateName { get { return Fsm.ActiveStateName; } }

	void Start() { if (!Fsm.Started && Fsm.StartState != null) Fsm.Start(); }
	void Update() { Fsm.Update(); }
}

namespace HutongGames.PlayMaker {
	public class FsmState {
		public string Name { get; internal set; }
		public List<FsmStateAction> Actions { get; } = new List<FsmStateAction>();
		internal string methodName;
		internal readonly Dictionary<string, string> transitions = new Dictionary<string, string>();
	}

	public class Fsm {
		readonly Dictionary<string, FsmState> states = new Dictionary<string, FsmState>();
		readonly Dictionary<string, string> globalTransitions = new Dictionary<string, string>();
		int entries;

		public string Name { get; set; } = "FSM";
		public MonoBehaviour Owner { get; internal set; }
		public GameObject GameObject { get { return Owner.gameObject; } }
		public string StartState { get; set; }
		public bool Started { get; private set; }
		public FsmState ActiveState { get; private set; }
		public string ActiveStateName { get { return ActiveState != null ? ActiveState.Name : ""; } }

		// Builder for the host: a state, the method it calls on the owner on entry (null for none), and its (event, target state) transitions.
		public FsmState AddState(string name, string methodName = null, params (string evt, string to)[] transitions) {
			var s = new FsmState { Name = name, methodName = methodName };
			foreach (var t in transitions) s.transitions[t.evt] = t.to;
			states[name] = s;
			if (StartState == null) StartState = name;
			return s;
		}

		// An event that leads to the state from any state.
		public void AddGlobalTransition(string evt, string to) { globalTransitions[evt] = to; }

		public void Start(string state = null) {
			if (state != null) StartState = state;
			Enter(states[StartState]);
		}

		public void Event(string eventName) {
			string to = null;
			if (ActiveState == null || !ActiveState.transitions.TryGetValue(eventName, out to)) globalTransitions.TryGetValue(eventName, out to);
			if (to == null) return;
			Enter(states[to]);
		}

		public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault) {
			if (ownerDefault == null) return null;
			return ownerDefault.OwnerOption == OwnerDefaultOption.UseOwner ? GameObject : ownerDefault.GameObject.Value;
		}

		void Enter(FsmState s) {
			int entry = ++entries;
			Started = true;
			ActiveState = s;
			foreach (FsmStateAction a in s.Actions) { a.Fsm = this; a.Owner = GameObject; a.Finished = false; }
			if (s.methodName != null) { GameObject.SendMessage(s.methodName); if (entry != entries) return; }
			foreach (FsmStateAction a in s.Actions) { a.OnEnter(); if (entry != entries) return; }
			CheckFinished(s);
		}

		// Called each frame by PlayMakerFSM.Update: unfinished actions get OnUpdate; when every action of the state has finished, FINISHED is sent.
		internal void Update() {
			FsmState s = ActiveState;
			if (s == null || s.Actions.TrueForAll(a => a.Finished)) return;
			int entry = entries;
			foreach (FsmStateAction a in s.Actions.ToArray()) {
				if (!a.Finished) a.OnUpdate();
				if (entry != entries) return;
			}
			CheckFinished(s);
		}

		void CheckFinished(FsmState s) {
			if (s.Actions.Count > 0 && s.Actions.TrueForAll(a => a.Finished)) Event("FINISHED");
		}
	}
}
