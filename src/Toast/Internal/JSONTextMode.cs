/*
 * Text output modes: Compact is 0 and Indent follows as 1.
 */
namespace Toast.Internal
{
    public enum JSONTextMode
    {
        Compact = 0,
        Indent
    }
}
