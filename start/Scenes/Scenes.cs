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

        /// <summary>A root object carrying the given components.</summary>
        public static GameObject Root(string name, params System.Type[] components)
        {
            return new GameObject(name, components);
        }
    }
}
