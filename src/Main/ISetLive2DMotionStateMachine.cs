namespace Main
{
    /// <summary>
    /// Takes the motion state machine built for the agent.
    /// </summary>
    public interface ISetLive2DMotionStateMachine
    {
        void SetMotionStateMachine(Live2D.Live2DMotionStateMachine stateMachine);
    }
}
