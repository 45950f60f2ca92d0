/*
 * Who said a talk line: TalkLogModel picks USER when agentId is empty.
 */
namespace Main
{
    public enum SpeakerType
    {
        AGENT,
        USER,
    }
}
