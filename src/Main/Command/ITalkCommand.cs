namespace Main.Command
{
    /// <summary>
    /// What a talk line's command does.
    /// </summary>
    public interface ITalkCommand
    {
        void Execute(Bundle bundle);
    }
}
