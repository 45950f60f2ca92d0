using UnityEngine;

namespace Main
{
    /// <summary>
    /// Eyes that look toward a screen point.
    /// </summary>
    public interface ICharacterEyes
    {
        void UpdateLookAt(Vector2 screenPoint);

        void EndLookAt();
    }
}
