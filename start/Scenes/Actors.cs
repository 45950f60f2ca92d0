using Main;
using Main.Live2D;
using Main.Live2D.v2;
using UnityEngine;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>The shipped agents and the moc file each one's model is loaded from (a01's name says "girl", which
        /// Live2DStateMachineTest reads).</summary>
        static readonly string[,] Agents = { { "a01", "girl" }, { "a02", "boy" } };

        /// <summary>Registers the prefab "Actor/&lt;agentId&gt;" of each shipped agent (ActorFactory loads it).</summary>
        static void RegisterActors()
        {
            for (int i = 0; i < Agents.GetLength(0); i++)
            {
                string agentId = Agents[i, 0], moc = Agents[i, 1];
                Engine.RegisterPrefab("Actor/" + agentId, () => BuildActor(agentId, moc));
            }
        }

        /// <summary>
        /// An actor: Actor with its AudioSource, Live2DCharacter with its face marker, and SimpleModel with the
        /// placeholder art in Resources/Live2D: the moc text, a blank texture, motion and expression files for the codes
        /// 0..2 and the hair physics.
        /// </summary>
        static GameObject BuildActor(string agentId, string moc)
        {
            var actor = new GameObject(agentId, typeof(Actor), typeof(SimpleModel));
            // The face is at canvas (500, 290) of 1000, which the canvas matrix puts at (0, 0.42) from the model's origin.
            Get<Transform>(actor.GetComponent<Live2DCharacter>(), "_facePosition").localPosition = new Vector3(0f, 0.42f, 0f);
            var model = actor.GetComponent<SimpleModel>();
            model.mocFile = Resources.Load<TextAsset>("Live2D/" + moc);
            model.physicsFile = Resources.Load<TextAsset>("Live2D/physics");
            model.textureFiles = new[] { Resources.Load<Texture2D>("Live2D/" + moc + "_texture") };
            model.motionQueue.files = LoadFiles("Live2D/motion_", 3);
            model.faceQueue.files = LoadFiles("Live2D/face_", 3);
            return actor;
        }

        static TextAsset[] LoadFiles(string prefix, int count)
        {
            var files = new TextAsset[count];
            for (int i = 0; i < count; i++)
            {
                files[i] = Resources.Load<TextAsset>(prefix + i);
            }
            return files;
        }
    }
}
