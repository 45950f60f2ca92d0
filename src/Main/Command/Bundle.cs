namespace Main.Command
{
    /// <summary>
    /// What a command works on. A replayed log line has only talkLog.
    /// </summary>
    public class Bundle
    {
        public ActorTalkController actorTalkController;
        public IActor actor;
        public TalkModel talk;
        public TalkLogModel talkLog;
    }
}
