namespace Main
{
    /// <summary>
    /// Told when a state machine state is entered and left.
    /// </summary>
    public interface IEnterAndExit
    {
        void OnEnter();

        void OnExit();
    }
}
