namespace Views
{
    /// <summary>
    /// The view of one instruction on the canvas.
    /// </summary>
    public interface IInstructionView
    {
    }
}
