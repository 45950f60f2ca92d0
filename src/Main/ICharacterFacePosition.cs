using UnityEngine;

namespace Main
{
    /// <summary>
    /// Where the character's face is, for framing the camera.
    /// </summary>
    public interface ICharacterFacePosition
    {
        Vector3 GetFacePosition();
    }
}
