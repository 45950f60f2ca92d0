/*
 * Holds an actor together with an array of part names; the constructor stores both references as
 * given, without copying or checking them.
 */
using UnityEngine;
using UnityEngine.UI;

using Main;

using fentedor.Audio;

namespace Main
{
    public class ActorReactionModel
    {
        public IActor actor;
        public string[] partNames;

        public ActorReactionModel(IActor actor, string[] partNames)
        {
            this.actor = actor;
            this.partNames = partNames;
        }
    }
}
