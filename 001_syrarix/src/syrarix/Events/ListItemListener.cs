/*
 * Adapts Android's Java-side click callbacks to C# events. One object can be registered both as a
 * list's item-click listener and as a dialog's click listener, and it re-raises each callback as
 * the matching .NET event. ListItemClickEventArgs bundles the four values of an item click into
 * one object. Dialog clicks are routed by their which code to one of four events, so subscribers
 * choose what they react to by the event they attach to.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.App;

namespace SyraRix.Events
{
    public class ListItemClickEventArgs : EventArgs
    {
        public AdapterView Parent { get; private set; }

        public View View { get; private set; }

        public int Position { get; private set; }

        public long Id { get; private set; }

        public ListItemClickEventArgs(AdapterView parent, View view, int position, long id)
        {
            Parent = parent;
            View = view;
            Position = position;
            Id = id;
        }
    }

    /// <summary>
    /// Extends Java.Lang.Object so the instance can be handed to Android as a listener; an event
    /// with no subscribers is simply not raised.
    /// </summary>
    public class ListItemListener : Java.Lang.Object, AdapterView.IOnItemClickListener, IDialogInterfaceOnClickListener
    {
        public event EventHandler<ListItemClickEventArgs> ItemClick;
        public event EventHandler<DialogClickEventArgs> PositiveButtonClick;
        public event EventHandler<DialogClickEventArgs> NegativeButtonClick;
        public event EventHandler<DialogClickEventArgs> NeutralButtonClick;
        public event EventHandler<DialogClickEventArgs> DialogListItemClick;

        public void OnItemClick(AdapterView parent, View view, int position, long id)
        {
            // Copying the delegate to a local before the null check means a handler removed
            // between the check and the call cannot cause a null invocation. The sender passed is
            // the clicked row view, not this listener.
            EventHandler<ListItemClickEventArgs> itemClick = ItemClick;
            if (itemClick != null)
                itemClick(view, new ListItemClickEventArgs(parent, view, position, id));
        }

        public void OnClick(IDialogInterface dialog, int which)
        {
            var args = new DialogClickEventArgs(which);
            // Android passes negative constants for the three dialog buttons and the clicked row's
            // position (zero or more) for list dialogs. Any value that is not a button constant
            // falls to the default branch; for example, which = 2 raises DialogListItemClick.
            switch (which)
            {
                case DialogInterface.ButtonPositive:
                    EventHandler<DialogClickEventArgs> positiveButtonClick = PositiveButtonClick;
                    if (positiveButtonClick != null)
                        positiveButtonClick(dialog, args);
                    break;
                case DialogInterface.ButtonNegative:
                    EventHandler<DialogClickEventArgs> negativeButtonClick = NegativeButtonClick;
                    if (negativeButtonClick != null)
                        negativeButtonClick(dialog, args);
                    break;
                case DialogInterface.ButtonNeutral:
                    EventHandler<DialogClickEventArgs> neutralButtonClick = NeutralButtonClick;
                    if (neutralButtonClick != null)
                        neutralButtonClick(dialog, args);
                    break;
                default:
                    EventHandler<DialogClickEventArgs> dialogListItemClick = DialogListItemClick;
                    if (dialogListItemClick != null)
                        dialogListItemClick(dialog, args);
                    break;
            }
        }
    }
}
