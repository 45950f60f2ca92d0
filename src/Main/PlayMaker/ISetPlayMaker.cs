namespace Main.PlayMaker
{
    /// <summary>
    /// Takes the running state machine, or null when its state is left.
    /// </summary>
    public interface ISetPlayMaker
    {
        void SetPlayMaker(HutongGames.PlayMaker.Fsm fsm);
    }
}
