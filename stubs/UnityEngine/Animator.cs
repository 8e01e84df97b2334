// The engine stand-in: Animator, standing in for an animation controller that the scene stand-in
// sets up with AddState: states with a length and a next state. Play enters a state; each frame
// its time advances; at its length the state is left (OnStateExit on its StateMachineBehaviours)
// and the next one entered. No state reads a parameter, so SetBool keeps nothing. Also
// StateMachineBehaviour and AnimatorStateInfo.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        sealed class State
        {
            public string name;
            public float length;
            public string next;
            public StateMachineBehaviour[] behaviours;
        }

        readonly Dictionary<string, State> states = new Dictionary<string, State>();
        State current;
        double stateTime;

        // Stand-in only: a state lasting length seconds, followed by next (null: idle).
        public void AddState(string name, float length, string next, params StateMachineBehaviour[] behaviours)
        {
            states[name] = new State { name = name, length = length, next = next, behaviours = behaviours };
        }

        public void Play(string stateName)
        {
            current = states[stateName];
            stateTime = 0;
        }

        public void SetBool(string name, bool value)
        {
        }

        internal override void Tick(float deltaTime)
        {
            if (current == null)
            {
                return;
            }
            stateTime += deltaTime;
            if (stateTime + 1e-6 < current.length)
            {
                return;
            }
            State leaving = current;
            foreach (StateMachineBehaviour behaviour in leaving.behaviours)
            {
                Messages.Guard(() => behaviour.OnStateExit(this, new AnimatorStateInfo(leaving.name), 0));
            }
            if (leaving.next == null)
            {
                current = null;
            }
            else
            {
                Play(leaving.next);
            }
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string stateName;

        internal AnimatorStateInfo(string name)
        {
            stateName = name;
        }

        public bool IsName(string name)
        {
            return name == stateName;
        }
    }
}
