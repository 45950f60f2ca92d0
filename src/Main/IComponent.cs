using UnityEngine;

namespace Main
{
    /// <summary>
    /// The Unity object behind an interface.
    /// </summary>
    public interface IComponent
    {
        string name { get; }
        GameObject gameObject { get; }
        Transform transform { get; }
    }
}
