// Part of the plain stand-in of the Android framework: dialogs, alert dialogs and their builder, progress and date picker dialogs.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    // A shown dialog is on the device's screen over its activity; its window holds what it shows.
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        private bool _created;
        private bool _shown;
        private IDialogInterfaceOnCancelListener _onCancelListener;
        private IDialogInterfaceOnDismissListener _onDismissListener;

        public Dialog(Context context) : this(context, 0)
        {
        }

        /// <summary>
        /// The theme is ignored in this stub, while Android applies themeResId to the dialog's
        /// window.
        /// </summary>
        public Dialog(Context context, int themeResId)
        {
            Context = context;
            Window = new Window(context);
        }

        protected Dialog(Context context, bool cancelable, IDialogInterfaceOnCancelListener cancelListener) : this(context, 0)
        {
            Cancelable = cancelable;
            _onCancelListener = cancelListener;
        }

        public Context Context { get; }

        public virtual Window Window { get; }

        public virtual LayoutInflater LayoutInflater => LayoutInflater.From(Context);

        public virtual bool IsShowing { get; private set; }

        // The title the dialog shows (null for none).
        public virtual string Title { get; private set; }

        public virtual bool Cancelable { get; private set; } = true;

        public event EventHandler CancelEvent;

        public event EventHandler DismissEvent;

        public event EventHandler ShowEvent;

        public virtual void SetTitle(string title) => Title = title;

        public virtual void SetTitle(int titleId) => SetTitle(Context.GetString(titleId));

        public virtual void SetContentView(View view) => Window.SetContentView(view);

        public virtual void SetContentView(int layoutResID) => Window.SetContentView(layoutResID);

        public virtual void SetContentView(View view, ViewGroup.LayoutParams @params) => Window.SetContentView(view, @params);

        public virtual void AddContentView(View view, ViewGroup.LayoutParams @params) => Window.AddContentView(view, @params);

        public virtual View FindViewById(int id) => Window.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public virtual void SetCancelable(bool flag) => Cancelable = flag;

        /// <summary>
        /// This stub ignores the flag, so a touch outside the window never cancels the dialog. On
        /// Android, true makes such a touch cancel it.
        /// </summary>
        public virtual void SetCanceledOnTouchOutside(bool cancel)
        {
        }

        public virtual void SetOnCancelListener(IDialogInterfaceOnCancelListener listener) => _onCancelListener = listener;

        public virtual void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => _onDismissListener = listener;

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnStop()
        {
        }

        public virtual void Show()
        {
            if (IsShowing)
                return;
            if (!_created)
            {
                _created = true;
                OnCreate(null);
            }
            OnStart();
            _shown = true;
            IsShowing = true;
            Device.DialogShown(this);
            ShowEvent?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Hide()
        {
            IsShowing = false;
            Device.DialogGone(this);
        }

        public virtual void Dismiss()
        {
            if (!_shown)
                return;
            DismissQuietly();
            DismissEvent?.Invoke(this, EventArgs.Empty);
            _onDismissListener?.OnDismiss(this);
        }

        // Gone with its activity: no listener hears of it.
        internal void DismissQuietly()
        {
            _shown = false;
            IsShowing = false;
            Device.DialogGone(this);
            OnStop();
        }

        public virtual void Cancel()
        {
            CancelEvent?.Invoke(this, EventArgs.Empty);
            _onCancelListener?.OnCancel(this);
            Dismiss();
        }

        public virtual void OnBackPressed()
        {
            if (Cancelable)
                Cancel();
        }

        public override string ToString() => GetType().Name + (Title == null ? "" : " \"" + Title + "\"");
    }

    // Title, message, a custom view, a list of items and up to three buttons, laid out in the dialog's window.
    public class AlertDialog : Dialog
    {
        private readonly TextView _titleView;
        private readonly TextView _messageView;
        private readonly FrameLayout _customPanel;
        private readonly LinearLayout _buttonPanel;
        private readonly Dictionary<int, Button> _buttons = new Dictionary<int, Button>();
        private ListView _listView;

        protected internal AlertDialog(Context context) : this(context, 0)
        {
        }

        protected AlertDialog(Context context, int themeResId) : base(context, themeResId)
        {
            var panel = new LinearLayout(context) { Orientation = Orientation.Vertical };
            _titleView = new TextView(context) { Id = Android.Resource.Id.Title, Visibility = ViewStates.Gone };
            _messageView = new TextView(context) { Id = Android.Resource.Id.Message, Visibility = ViewStates.Gone };
            _customPanel = new FrameLayout(context) { Visibility = ViewStates.Gone };
            _buttonPanel = new LinearLayout(context) { Orientation = Orientation.Horizontal, Visibility = ViewStates.Gone };
            panel.AddView(_titleView);
            panel.AddView(_messageView);
            panel.AddView(_customPanel);
            panel.AddView(_buttonPanel);
            base.SetContentView(panel);
        }

        public virtual ListView ListView => _listView;

        // The message the dialog shows (null for none).
        public virtual string Message => _messageView.Visibility == ViewStates.Visible ? _messageView.Text : null;

        public override void SetTitle(string title)
        {
            base.SetTitle(title);
            _titleView.Text = title ?? "";
            _titleView.Visibility = string.IsNullOrEmpty(title) ? ViewStates.Gone : ViewStates.Visible;
        }

        public virtual void SetMessage(string message)
        {
            _messageView.Text = message ?? "";
            _messageView.Visibility = message == null ? ViewStates.Gone : ViewStates.Visible;
        }

        public virtual void SetView(View view)
        {
            _customPanel.RemoveAllViews();
            if (view != null)
                _customPanel.AddView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
            _customPanel.Visibility = view == null ? ViewStates.Gone : ViewStates.Visible;
        }

        public override void SetContentView(View view) => SetView(view);

        public override void SetContentView(int layoutResID) => SetView(LayoutInflater.Inflate(layoutResID, null));

        public virtual Button GetButton(int whichButton) => _buttons.TryGetValue(whichButton, out var button) ? button : null;

        // A button calls its handler, then the dialog goes, unless the app took over the button's clicks.
        public virtual void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler)
        {
            if (!_buttons.TryGetValue(whichButton, out var button))
            {
                button = new Button(Context) { Id = whichButton == DialogInterface.ButtonPositive ? Android.Resource.Id.Button1 : whichButton == DialogInterface.ButtonNegative ? Android.Resource.Id.Button2 : Android.Resource.Id.Button3 };
                _buttons[whichButton] = button;
                var order = new[] { DialogInterface.ButtonNeutral, DialogInterface.ButtonNegative, DialogInterface.ButtonPositive };
                var index = _buttons.Keys.Count(k => Array.IndexOf(order, k) < Array.IndexOf(order, whichButton));
                _buttonPanel.AddView(button, index);
            }
            button.Text = text ?? "";
            button.DefaultClick = v =>
            {
                handler?.Invoke(this, new DialogClickEventArgs(whichButton));
                Dismiss();
            };
            _buttonPanel.Visibility = ViewStates.Visible;
        }

        internal void SetList(ListView listView, int checkedItem)
        {
            _listView = listView;
            _customPanel.RemoveAllViews();
            _customPanel.AddView(listView, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
            _customPanel.Visibility = ViewStates.Visible;
            if (checkedItem >= 0)
                listView.SetItemChecked(checkedItem, true);
        }

        public override string ToString() => base.ToString() + (Message == null ? "" : " " + Message);

        public class Builder : Java.Lang.Object
        {
            private string _title;
            private string _message;
            private View _view;
            private bool _cancelable = true;
            private IDialogInterfaceOnCancelListener _onCancel;
            private IDialogInterfaceOnDismissListener _onDismiss;
            private readonly List<(int Which, string Text, EventHandler<DialogClickEventArgs> Handler)> _buttons = new List<(int, string, EventHandler<DialogClickEventArgs>)>();
            private IListAdapter _adapter;
            private ChoiceMode _choiceMode;
            private int _checkedItem = -1;
            private bool[] _checkedItems;
            private EventHandler<DialogClickEventArgs> _itemHandler;
            private EventHandler<DialogMultiChoiceClickEventArgs> _multiHandler;

            public Builder(Context context) : this(context, 0)
            {
            }

            /// <summary>
            /// The theme is ignored here; Android builds the dialog with themeResId.
            /// </summary>
            public Builder(Context context, int themeResId)
            {
                Context = context;
            }

            public virtual Context Context { get; }

            public virtual Builder SetTitle(string title)
            {
                _title = title;
                return this;
            }

            public virtual Builder SetTitle(int titleId) => SetTitle(Context.GetString(titleId));

            public virtual Builder SetMessage(string message)
            {
                _message = message;
                return this;
            }

            public virtual Builder SetMessage(int messageId) => SetMessage(Context.GetString(messageId));

            /// <summary>
            /// The icon is dropped in this stub, while Android shows it beside the title.
            /// </summary>
            public virtual Builder SetIcon(int iconId) => this;

            public virtual Builder SetView(View view)
            {
                _view = view;
                return this;
            }

            public virtual Builder SetView(int layoutResId) => SetView(LayoutInflater.From(Context).Inflate(layoutResId, null));

            public virtual Builder SetCancelable(bool cancelable)
            {
                _cancelable = cancelable;
                return this;
            }

            public virtual Builder SetOnCancelListener(IDialogInterfaceOnCancelListener listener)
            {
                _onCancel = listener;
                return this;
            }

            public virtual Builder SetOnDismissListener(IDialogInterfaceOnDismissListener listener)
            {
                _onDismiss = listener;
                return this;
            }

            private Builder Button(int which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                _buttons.RemoveAll(b => b.Which == which);
                _buttons.Add((which, text, handler));
                return this;
            }

            private static EventHandler<DialogClickEventArgs> Handler(IDialogInterfaceOnClickListener listener) =>
                listener == null ? (EventHandler<DialogClickEventArgs>)null : (s, e) => listener.OnClick((IDialogInterface)s, e.Which);

            public virtual Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogInterface.ButtonPositive, text, handler);

            public virtual Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(Context.GetString(textId), handler);

            public virtual Builder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener) => SetPositiveButton(text, Handler(listener));

            public virtual Builder SetPositiveButton(int textId, IDialogInterfaceOnClickListener listener) => SetPositiveButton(Context.GetString(textId), Handler(listener));

            public virtual Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogInterface.ButtonNegative, text, handler);

            public virtual Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton(Context.GetString(textId), handler);

            public virtual Builder SetNegativeButton(string text, IDialogInterfaceOnClickListener listener) => SetNegativeButton(text, Handler(listener));

            public virtual Builder SetNegativeButton(int textId, IDialogInterfaceOnClickListener listener) => SetNegativeButton(Context.GetString(textId), Handler(listener));

            public virtual Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogInterface.ButtonNeutral, text, handler);

            public virtual Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNeutralButton(Context.GetString(textId), handler);

            public virtual Builder SetNeutralButton(string text, IDialogInterfaceOnClickListener listener) => SetNeutralButton(text, Handler(listener));

            private Builder List(IListAdapter adapter, ChoiceMode mode, int checkedItem, EventHandler<DialogClickEventArgs> handler)
            {
                _adapter = adapter;
                _choiceMode = mode;
                _checkedItem = checkedItem;
                _itemHandler = handler;
                return this;
            }

            private IListAdapter Strings(string[] items, int layout) => new ArrayAdapter<string>(Context, layout, items.ToList());

            public virtual Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) =>
                List(Strings(items, Android.Resource.Layout.SelectDialogItem), ChoiceMode.None, -1, handler);

            public virtual Builder SetItems(int itemsId, EventHandler<DialogClickEventArgs> handler) => SetItems(Context.Resources.GetStringArray(itemsId), handler);

            public virtual Builder SetItems(string[] items, IDialogInterfaceOnClickListener listener) => SetItems(items, Handler(listener));

            public virtual Builder SetAdapter(IListAdapter adapter, EventHandler<DialogClickEventArgs> handler) => List(adapter, ChoiceMode.None, -1, handler);

            public virtual Builder SetAdapter(IListAdapter adapter, IDialogInterfaceOnClickListener listener) => SetAdapter(adapter, Handler(listener));

            public virtual Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler) =>
                List(Strings(items, Android.Resource.Layout.SelectDialogSingleChoice), ChoiceMode.Single, checkedItem, handler);

            public virtual Builder SetSingleChoiceItems(int itemsId, int checkedItem, EventHandler<DialogClickEventArgs> handler) =>
                SetSingleChoiceItems(Context.Resources.GetStringArray(itemsId), checkedItem, handler);

            public virtual Builder SetSingleChoiceItems(IListAdapter adapter, int checkedItem, EventHandler<DialogClickEventArgs> handler) =>
                List(adapter, ChoiceMode.Single, checkedItem, handler);

            public virtual Builder SetMultiChoiceItems(string[] items, bool[] checkedItems, EventHandler<DialogMultiChoiceClickEventArgs> handler)
            {
                List(Strings(items, Android.Resource.Layout.SelectDialogMultiChoice), ChoiceMode.Multiple, -1, null);
                _checkedItems = checkedItems;
                _multiHandler = handler;
                return this;
            }

            public virtual AlertDialog Create()
            {
                var dialog = new AlertDialog(Context);
                if (_title != null)
                    dialog.SetTitle(_title);
                if (_message != null)
                    dialog.SetMessage(_message);
                if (_view != null)
                    dialog.SetView(_view);
                foreach (var button in _buttons)
                    dialog.SetButton(button.Which, button.Text, button.Handler);
                dialog.SetCancelable(_cancelable);
                dialog.SetOnCancelListener(_onCancel);
                dialog.SetOnDismissListener(_onDismiss);
                if (_adapter != null)
                {
                    var list = new ListView(Context) { ChoiceMode = _choiceMode };
                    list.Adapter = _adapter;
                    var itemHandler = _itemHandler;
                    var multiHandler = _multiHandler;
                    var checkedItems = _checkedItems;
                    list.OnItemClickListener = new ItemListener((position, isChecked) =>
                    {
                        if (multiHandler != null)
                        {
                            if (checkedItems != null && position < checkedItems.Length)
                                checkedItems[position] = isChecked;
                            multiHandler(dialog, new DialogMultiChoiceClickEventArgs(position, isChecked));
                            return;
                        }
                        itemHandler?.Invoke(dialog, new DialogClickEventArgs(position));
                        if (_choiceMode == ChoiceMode.None)
                            dialog.Dismiss();
                    }, list);
                    dialog.SetList(list, _checkedItem);
                    if (checkedItems != null)
                        for (int i = 0; i < checkedItems.Length; i++)
                            if (checkedItems[i])
                                list.SetItemChecked(i, true);
                }
                return dialog;
            }

            public virtual AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }

            private sealed class ItemListener : Java.Lang.Object, AdapterView.IOnItemClickListener
            {
                private readonly Action<int, bool> _onClick;
                private readonly ListView _list;

                public ItemListener(Action<int, bool> onClick, ListView list)
                {
                    _onClick = onClick;
                    _list = list;
                }

                public void OnItemClick(AdapterView parent, View view, int position, long id) => _onClick(position, _list.IsItemChecked(position));
            }
        }
    }

    /// <summary>
    /// No progress bar is shown in this stub: Indeterminate, Max and Progress are only stored.
    /// Android's ProgressDialog draws a spinner or bar from them.
    /// </summary>
    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context)
        {
        }

        public ProgressDialog(Context context, int theme) : base(context, theme)
        {
        }

        public virtual bool Indeterminate { get; set; }

        public virtual int Max { get; set; } = 100;

        public virtual int Progress { get; set; }

        public static ProgressDialog Show(Context context, string title, string message) => Show(context, title, message, false);

        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate)
        {
            var dialog = new ProgressDialog(context) { Indeterminate = indeterminate };
            dialog.SetTitle(title);
            dialog.SetMessage(message);
            dialog.Show();
            return dialog;
        }
    }

    // A date picker in the dialog; its positive button reports the date.
    public class DatePickerDialog : AlertDialog
    {
        private readonly IOnDateSetListener _listener;

        public DatePickerDialog(Context context, IOnDateSetListener callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            _listener = callBack;
            DatePicker = new DatePicker(context) { Id = Android.Resource.Id.DatePicker };
            DatePicker.UpdateDate(year, monthOfYear, dayOfMonth);
            SetView(DatePicker);
            SetButton(DialogInterface.ButtonPositive, context.GetString(Android.Resource.String.Ok), (s, e) => ReportDate());
            SetButton(DialogInterface.ButtonNegative, context.GetString(Android.Resource.String.Cancel), (s, e) => Cancel());
        }

        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : this(context, (IOnDateSetListener)null, year, monthOfYear, dayOfMonth)
        {
            DateSet += callBack;
        }

        public event EventHandler<DateSetEventArgs> DateSet;

        public virtual DatePicker DatePicker { get; }

        public virtual void UpdateDate(int year, int monthOfYear, int dayOfMonth) => DatePicker.UpdateDate(year, monthOfYear, dayOfMonth);

        private void ReportDate()
        {
            _listener?.OnDateSet(DatePicker, DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth);
            DateSet?.Invoke(this, new DateSetEventArgs(DatePicker.DateTime));
        }

        public interface IOnDateSetListener : Android.Runtime.IJavaObject
        {
            void OnDateSet(DatePicker view, int year, int month, int dayOfMonth);
        }

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(DateTime date)
            {
                Date = date;
            }

            public DateTime Date { get; }

            public int Year => Date.Year;

            public int MonthOfYear => Date.Month - 1;

            public int DayOfMonth => Date.Day;
        }
    }
}
