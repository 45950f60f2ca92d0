using UnityEngine;

namespace Main
{
    /// <summary>
    /// Plays motions and expressions; LipSync(null) turns lip sync off.
    /// </summary>
    public interface ICharacter
    {
        void Play(int motionCode, int expressionCode);

        void LipSync(AudioSource source);
    }
}
