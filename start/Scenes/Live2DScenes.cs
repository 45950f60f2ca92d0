using System;
using System.Linq;
using Develop;
using UnityEngine;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>Live2DTest: both agents' models side by side; a tap ("tap X Y") steps the motions of every model.</summary>
        static void BuildLive2DTest()
        {
            MainCamera(-3f);
            new GameObject("Live2DTest", typeof(Live2DTest));
            Live2DModel("Actor/a01", -1f);
            Live2DModel("Actor/a02", 1f);
        }

        /// <summary>
        /// Live2DStateMachineTest: a01's model with its state machine, the motion and state texts, auto play on; a tap on
        /// the right half plays the next motion, on the left half the one before. "Live2DStateMachineTest RANDOM" (or ALL)
        /// on the command line picks the player.
        /// </summary>
        static void BuildLive2DStateMachineTest()
        {
            MainCamera(-3f);
            var test = new GameObject("Live2DStateMachineTest", typeof(Live2DStateMachineTest)).GetComponent<Live2DStateMachineTest>();
            Set(test, "_autoPlay", true);
            // The player mode, set in the inspector in Unity, is named after the scene on the command line (ORDER by default).
            var mode = Array.Find(Environment.GetCommandLineArgs(), a => Enum.GetNames(typeof(Live2DStateMachineTest.PlayType)).Contains(a));
            if (mode != null)
            {
                Set(test, "_playType", Enum.Parse(typeof(Live2DStateMachineTest.PlayType), mode));
            }
            Live2DModel("Actor/a01", 0f);
        }

        static void Live2DModel(string prefab, float x)
        {
            var model = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(prefab));
            model.transform.position = new Vector3(x, 0f, 0f);
        }
    }
}
