using UnityEngine;

namespace DALTETEC.Core
{
	// The component form of the state machine, with int states; the current state's exec runs every frame.
	// Filled in the inspector, stateMessages (index = state id) makes each named state send
	// <name>Enter/<name>Exec/<name>Exit(float time) to the components of this GameObject, and startState is
	// entered on Start.
	public class FiniteStateMachine : MonoBehaviour
	{
		public class FSMObject : FSM.Object<FSMObject, int>
		{
		}

		public FSMObject fsmObject = new FSMObject();
		public int startState = 0;
		public string[] stateMessages = new string[0];

		public int State
		{
			get { return fsmObject.State; }
			set { fsmObject.State = value; }
		}

		protected void Awake()
		{
			for (int i = 0; i < stateMessages.Length; i++)
			{
				if (string.IsNullOrEmpty(stateMessages[i]))
					continue;

				string enter = stateMessages[i] + "Enter";
				string exec = stateMessages[i] + "Exec";
				string exit = stateMessages[i] + "Exit";
				fsmObject.AddState(i,
					delegate(FSMObject self, float time) { SendMessage(enter, time, SendMessageOptions.DontRequireReceiver); },
					delegate(FSMObject self, float time) { SendMessage(exec, time, SendMessageOptions.DontRequireReceiver); },
					delegate(FSMObject self, float time) { SendMessage(exit, time, SendMessageOptions.DontRequireReceiver); });
			}
		}

		protected void Start()
		{
			if (stateMessages.Length > 0)
				State = startState;
		}

		protected void Update()
		{
			fsmObject.Update();
		}

		public void ForceUpdate()
		{
			fsmObject.Update();
		}
	}
}
