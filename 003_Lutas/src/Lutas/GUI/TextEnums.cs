/*
 * Alignment options passed to the text drawer for button text.
 */
namespace Lutas.GUI
{
    public enum TextHorizontalAlignment { Left, Right, Center }

    public enum TextVerticalAlignment { Top, Bottom, Center }
}
