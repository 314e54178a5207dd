namespace GameLibrary.UI
{
    /// <summary>
    /// A display text that can take the menu focus.
    /// </summary>
    public interface IFocusableText : IDisplayText
    {
    }
}
