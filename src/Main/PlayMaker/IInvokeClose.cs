namespace Main.PlayMaker
{
    /// <summary>
    /// Raises InvokeClose when the view closes.
    /// </summary>
    public interface IInvokeClose
    {
        event mg.Event.EventHandler InvokeClose;
    }
}
