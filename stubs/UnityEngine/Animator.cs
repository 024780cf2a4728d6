/* Stand-in for the Unity engine (UnityEngine): Animator with named layers (given by whoever builds the model through
   the internal AddLayer), Play, parameters, and per-layer state info whose normalizedTime advances with Time.time
   (one second per clip; a float parameter "<State>.playbackRate", when set, scales the speed of that state). */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string m_Name, m_Layer;
        internal float m_Time;
        public bool IsName(string name) => name == m_Name || name == m_Layer + "." + m_Name;
        public float normalizedTime => m_Time;
    }

    public class Animator : Behaviour
    {
        [Serializable]
        internal class Layer
        {
            public string name;
            public List<string> states = new List<string>();
            public string current;
            public float startNorm;
            public double startTime;
        }
        List<Layer> m_Layers = new List<Layer>();
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        public float speed { get; set; } = 1f;

        // Stand-in only: adds a layer (index = order added) whose first listed state plays from the start.
        // With no states listed, any state name may be played on it.
        internal int AddLayer(string layerName, params string[] stateNames)
        {
            var l = new Layer { name = layerName, startTime = Time.now };
            l.states.AddRange(stateNames);
            l.current = stateNames.Length > 0 ? stateNames[0] : "";
            m_Layers.Add(l);
            return m_Layers.Count - 1;
        }

        public int GetLayerIndex(string layerName) => m_Layers.FindIndex(l => l.name == layerName);

        float Rate(string state) => speed * (m_Floats.TryGetValue(state + ".playbackRate", out float r) ? r : 1f);
        float Norm(Layer l) => l.startNorm + (float)(Time.now - l.startTime) * Rate(l.current);

        // layer -1: the first layer that lists the state (or takes any); normalizedTime -infinity: keep the time if already playing.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (layer < 0) layer = m_Layers.FindIndex(k => k.states.Count == 0 || k.states.Contains(stateName));
            if (layer < 0 || layer >= m_Layers.Count || m_Layers[layer].states.Count > 0 && !m_Layers[layer].states.Contains(stateName))
            {
                Debug.LogWarning("Animator.Play: state could not be found: " + stateName);
                return;
            }
            Layer l = m_Layers[layer];
            l.startNorm = float.IsNegativeInfinity(normalizedTime) ? (l.current == stateName ? Norm(l) : 0f) : normalizedTime;
            l.current = stateName;
            l.startTime = Time.now;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Layer l = m_Layers[layerIndex];
            return new AnimatorStateInfo { m_Name = l.current, m_Layer = l.name, m_Time = Norm(l) };
        }

        public void SetFloat(string name, float value)
        {
            foreach (Layer l in m_Layers) if (name == l.current + ".playbackRate") { l.startNorm = Norm(l); l.startTime = Time.now; }
            m_Floats[name] = value;
        }
    }
}
