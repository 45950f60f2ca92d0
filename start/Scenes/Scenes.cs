using UnityEngine;

namespace Start
{
    /// <summary>
    /// Registers every scene by name and every prefab that code loads by path. What a scene file would have held is
    /// built here: the root objects with their components; empty serialized references get blank placeholders.
    /// </summary>
    public static partial class Scenes
    {
        public static void RegisterAll()
        {
            Engine.RegisterScene("TitleScene", BuildTitle);
            Engine.RegisterScene("StageScene", BuildStage);
            Engine.RegisterScene("Live2DTest", BuildLive2DTest);
            Engine.RegisterScene("Live2DStateMachineTest", BuildLive2DStateMachineTest);
            RegisterActors();
            RegisterOverlays();
        }

        /// <summary>The main camera (tagged, as Camera.main finds it) on the axis at z, facing the actors.</summary>
        static void MainCamera(float z)
        {
            var camera = new GameObject("Main Camera", typeof(Camera));
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0f, 0f, z);
        }
    }
}
