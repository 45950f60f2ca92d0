namespace Main
{
    /// <summary>
    /// A character on screen that says talk lines and reports touch reactions.
    /// </summary>
    public interface IActor : IComponent
    {
        ActorModel data { get; set; }

        event mg.Event.EventHandler<ActorReactionModel> InvokeReaction;

        void Talk(TalkModel talk);

        void StopTalk();
    }
}
