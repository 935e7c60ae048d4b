/*
 * Kinds of adorner: numeric keyboard, picture, colour, audio preview and format.
 */
namespace UI
{
    /// <summary>
    ///  Available adorner types
    /// </summary>
    public enum AdornerType
    {
        NumericalKeyboard = 0,
        Picture = 1,
        Color = 2,
        AudioPreview = 3,
        Format = 4
    }
}
