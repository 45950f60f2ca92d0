namespace mg.Event
{
    /// <summary>
    /// Event delegates with no, one or two arguments; events declare them with an empty handler
    /// and invoke them directly.
    /// </summary>
    public delegate void EventHandler();

    public delegate void EventHandler<T>(T a);

    public delegate void EventHandler<T1, T2>(T1 a, T2 b);
}
