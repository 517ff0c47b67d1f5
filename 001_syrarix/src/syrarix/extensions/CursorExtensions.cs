/*
 * Tests a cursor for rows by moving it forward one row, so a non-empty cursor is left one row
 * further on.
 */
using Android.Database;

namespace SyraRix.extensions
{
    public static class CursorExtensions
    {
        public static bool IsEmpty(this ICursor cursor)
        {
            return !cursor.MoveToNext();
        }
    }
}
