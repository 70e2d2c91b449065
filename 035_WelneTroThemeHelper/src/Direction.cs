/*
 * Four directions; Down comes first, so it is the enum's default value.
 */
namespace WelneTro.Theme.Helper
{
    public enum Direction
    {
        Down,
        Left,
        Right,
        Up
    }
}
