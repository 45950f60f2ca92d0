using UnityEngine;

namespace Main
{
    /// <summary>
    /// Raises InvokeTouch when a touch or flick hits the character.
    /// </summary>
    public interface ICharacterTouch
    {
        event mg.Event.EventHandler<string[]> InvokeTouch;

        void OnTouch(Vector3 screenPoint);

        void OnFlick(Vector3 screenPoint);
    }
}
