// Small working replacement of the MovementEffects coroutine plug-in's Timing: runs processes of
// type IEnumerator<float>, one step a frame.
using System.Collections.Generic;
using UnityEngine;

namespace MovementEffects
{
    public class Timing : MonoBehaviour
    {
        static Timing instance;
        readonly List<KeyValuePair<IEnumerator<float>, int>> processes = new List<KeyValuePair<IEnumerator<float>, int>>();

        // Runs the process at once up to its first yield; Update steps it from the next frame on.
        public static void StartProcess(IEnumerator<float> process)
        {
            if (instance == null)
                instance = new GameObject("Timing").AddComponent<Timing>();
            if (process.MoveNext())
                instance.processes.Add(new KeyValuePair<IEnumerator<float>, int>(process, Engine.frame));
        }

        void Update()
        {
            foreach (var process in processes.ToArray())
            {
                if (process.Value != Engine.frame && !process.Key.MoveNext())
                    processes.Remove(process);
            }
        }
    }
}
