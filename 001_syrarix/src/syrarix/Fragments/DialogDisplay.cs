/*
 * Shows a dialog fragment under a tag, removing any fragment already found under that tag in the
 * same transaction, so a repeated call replaces the earlier dialog instead of stacking another.
 */
using Android.App;

namespace SyraRix.Fragments
{
    public class DialogDisplay
    {
        public FragmentManager FragmentManager { get; private set;}

        public DialogDisplay(FragmentManager fm)
        {
            FragmentManager = fm;
        }

        public void Show(DialogFragment frag, string tag)
        {
            var ft = FragmentManager.BeginTransaction();
            var prev = FragmentManager.FindFragmentByTag(tag);
            if (prev != null)
            {
                ft.Remove(prev);
            }
            ft.AddToBackStack(null);
            // DialogFragment.Show adds the fragment to this transaction and commits it, so the
            // removal and the back-stack entry take effect together and Back dismisses the dialog.
            frag.Show(ft, tag);
        }
    }
}
