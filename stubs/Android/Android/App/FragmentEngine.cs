// Part of the plain stand-in of the Android framework: the fragment manager's work, shared by the framework and support fragments.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    // What the engine needs of a fragment (framework or support); the fragment classes implement it explicitly.
    internal interface IManagedFragment
    {
        FragmentRecord Record { get; }

        void PerformAttach(Activity activity);

        void PerformCreate(Bundle savedInstanceState);

        View PerformCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState);

        void PerformViewCreated(View view, Bundle savedInstanceState);

        void PerformActivityCreated(Bundle savedInstanceState);

        void PerformStart();

        void PerformResume();

        void PerformPause();

        void PerformStop();

        void PerformDestroyView();

        void PerformDestroy();

        void PerformDetach();
    }

    internal sealed class FragmentRecord
    {
        public int State;
        public FragmentEngine Manager;
        public Activity Activity;
        public int FragmentId;
        public int ContainerId;
        public string Tag;
        public View View;
        public bool Added;
        public bool Detached;
        public bool Hidden;
        public bool Removing;
        public bool FromLayout;
    }

    internal sealed class FragmentEngine
    {
        public const int Initializing = 0;
        public const int Created = 1;
        public const int ActivityCreated = 2;
        public const int Started = 3;
        public const int Resumed = 4;

        private readonly Activity _host;
        private readonly List<IManagedFragment> _active = new List<IManagedFragment>();
        private readonly List<IManagedFragment> _added = new List<IManagedFragment>();
        private readonly List<Transaction> _pending = new List<Transaction>();
        private readonly List<Transaction> _backStack = new List<Transaction>();
        private int _state;

        public FragmentEngine(Activity host)
        {
            _host = host;
            switch (host.State)
            {
                case ActivityState.Created: _state = Created; break;
                case ActivityState.Started:
                case ActivityState.Paused: _state = Started; break;
                case ActivityState.Resumed: _state = Resumed; break;
                case ActivityState.Stopped: _state = ActivityCreated; break;
                default: _state = Initializing; break;
            }
        }

        public Activity Host => _host;

        public int BackStackEntryCount => _backStack.Count;

        public IEnumerable<IManagedFragment> Added => _added;

        internal sealed class Op
        {
            public string Kind;
            public IManagedFragment Fragment;
            public int ContainerId;
            public string Tag;
            public List<IManagedFragment> Removed = new List<IManagedFragment>();
        }

        internal sealed class Transaction
        {
            public readonly List<Op> Ops = new List<Op>();
            public bool AddToBackStack;
            public string Name;
            public bool Committed;
        }

        /// <summary>
        /// This stub commits at any time. Android throws IllegalStateException on a commit after
        /// the activity has saved its state.
        /// </summary>
        public int Commit(Transaction transaction, bool now)
        {
            if (transaction.Committed)
                throw new Java.Lang.IllegalStateException("commit already called");
            transaction.Committed = true;
            var index = transaction.AddToBackStack ? _backStack.Count : -1;
            if (now)
            {
                Execute(transaction);
            }
            else
            {
                _pending.Add(transaction);
                Device.Post(() => ExecutePendingTransactions());
            }
            return index;
        }

        public bool ExecutePendingTransactions()
        {
            var ran = false;
            while (_pending.Count > 0)
            {
                var transaction = _pending[0];
                _pending.RemoveAt(0);
                Execute(transaction);
                ran = true;
            }
            return ran;
        }

        private void Execute(Transaction transaction)
        {
            foreach (var op in transaction.Ops)
                Apply(op);
            if (transaction.AddToBackStack)
                _backStack.Add(transaction);
        }

        private void Apply(Op op)
        {
            var record = op.Fragment.Record;
            switch (op.Kind)
            {
                case "add":
                    Place(op);
                    AddFragment(op.Fragment);
                    break;
                case "replace":
                    op.Removed.Clear();
                    foreach (var old in _added.Where(f => f.Record.ContainerId == op.ContainerId && f != op.Fragment).ToList())
                    {
                        op.Removed.Add(old);
                        RemoveFragment(old);
                    }
                    Place(op);
                    AddFragment(op.Fragment);
                    break;
                case "remove":
                    RemoveFragment(op.Fragment);
                    break;
                case "attach":
                    record.Detached = false;
                    if (!_added.Contains(op.Fragment))
                        AddFragment(op.Fragment);
                    break;
                case "detach":
                    record.Detached = true;
                    _added.Remove(op.Fragment);
                    MoveToState(op.Fragment);
                    break;
                case "show":
                case "hide":
                    record.Hidden = op.Kind == "hide";
                    if (record.View != null)
                        record.View.Visibility = record.Hidden ? ViewStates.Gone : ViewStates.Visible;
                    break;
            }
        }

        private static void Place(Op op)
        {
            var record = op.Fragment.Record;
            if (op.Tag != null)
            {
                if (record.Tag != null && record.Tag != op.Tag)
                    throw new Java.Lang.IllegalStateException("Can't change tag of fragment " + op.Fragment + ": was " + record.Tag + " now " + op.Tag);
                record.Tag = op.Tag;
            }
            if (op.ContainerId != 0)
            {
                if (record.ContainerId != 0 && record.ContainerId != op.ContainerId)
                    throw new Java.Lang.IllegalStateException("Can't change container ID of fragment " + op.Fragment);
                record.ContainerId = op.ContainerId;
                record.FragmentId = op.ContainerId;
            }
        }

        private void Reverse(Transaction transaction)
        {
            foreach (var op in Enumerable.Reverse(transaction.Ops))
            {
                switch (op.Kind)
                {
                    case "add":
                        RemoveFragment(op.Fragment);
                        break;
                    case "replace":
                        RemoveFragment(op.Fragment);
                        foreach (var old in op.Removed)
                            AddFragment(old);
                        break;
                    case "remove":
                        AddFragment(op.Fragment);
                        break;
                    case "attach":
                        Apply(new Op { Kind = "detach", Fragment = op.Fragment });
                        break;
                    case "detach":
                        Apply(new Op { Kind = "attach", Fragment = op.Fragment });
                        break;
                    case "show":
                        Apply(new Op { Kind = "hide", Fragment = op.Fragment });
                        break;
                    case "hide":
                        Apply(new Op { Kind = "show", Fragment = op.Fragment });
                        break;
                }
            }
        }

        public void AddFragment(IManagedFragment fragment)
        {
            if (_added.Contains(fragment))
                throw new Java.Lang.IllegalStateException("Fragment already added: " + fragment);
            var record = fragment.Record;
            record.Manager = this;
            record.Activity = _host;
            record.Added = true;
            record.Removing = false;
            if (!_active.Contains(fragment))
                _active.Add(fragment);
            _added.Add(fragment);
            MoveToState(fragment);
        }

        public void RemoveFragment(IManagedFragment fragment)
        {
            var record = fragment.Record;
            _added.Remove(fragment);
            record.Added = false;
            record.Removing = true;
            MoveToState(fragment);
            _active.Remove(fragment);
        }

        public void DispatchState(int state)
        {
            _state = state;
            foreach (var fragment in _active.ToList())
                MoveToState(fragment);
        }

        private int TargetState(IManagedFragment fragment)
        {
            var record = fragment.Record;
            if (!record.Added || record.Removing)
                return Initializing;
            if (record.Detached)
                return Math.Min(_state, Created);
            return _state;
        }

        // Brings a fragment up or down to where its host and its own state allow, one lifecycle step at a time.
        private void MoveToState(IManagedFragment fragment)
        {
            var record = fragment.Record;
            var target = TargetState(fragment);
            while (record.State < target)
            {
                switch (record.State)
                {
                    // Each Perform call gets a null bundle in this stub, so no saved state comes
                    // back. Android passes the bundle saved before the activity was recreated.
                    case Initializing:
                        fragment.PerformAttach(_host);
                        fragment.PerformCreate(null);
                        record.State = Created;
                        if (record.FromLayout)
                            CreateView(fragment, null);
                        break;
                    case Created:
                        if (!record.FromLayout)
                        {
                            ViewGroup container = null;
                            if (record.ContainerId != 0)
                                container = _host.FindViewById(record.ContainerId) as ViewGroup
                                    ?? throw new Java.Lang.IllegalArgumentException("No view found for id 0x" + record.ContainerId.ToString("x") + " (" + Android.Content.Res.ResourceTable.IdName(record.ContainerId) + ") for fragment " + fragment);
                            CreateView(fragment, container);
                        }
                        fragment.PerformActivityCreated(null);
                        record.State = ActivityCreated;
                        break;
                    case ActivityCreated:
                        fragment.PerformStart();
                        record.State = Started;
                        break;
                    case Started:
                        fragment.PerformResume();
                        record.State = Resumed;
                        break;
                }
            }
            while (record.State > target)
            {
                switch (record.State)
                {
                    case Resumed:
                        fragment.PerformPause();
                        record.State = Started;
                        break;
                    case Started:
                        fragment.PerformStop();
                        record.State = ActivityCreated;
                        break;
                    case ActivityCreated:
                        fragment.PerformDestroyView();
                        if (record.View?.Parent is ViewGroup parent)
                            parent.RemoveView(record.View);
                        record.View = null;
                        record.State = Created;
                        break;
                    case Created:
                        fragment.PerformDestroy();
                        fragment.PerformDetach();
                        record.State = Initializing;
                        break;
                }
            }
        }

        private void CreateView(IManagedFragment fragment, ViewGroup container)
        {
            var record = fragment.Record;
            var view = fragment.PerformCreateView(LayoutInflater.From(_host), container, null);
            record.View = view;
            if (view == null)
                return;
            if (container != null && view.Parent == null)
                container.AddView(view);
            if (record.Hidden)
                view.Visibility = ViewStates.Gone;
            fragment.PerformViewCreated(view, null);
        }

        public IManagedFragment FindByTag(string tag) =>
            tag == null ? null : _added.LastOrDefault(f => f.Record.Tag == tag) ?? _active.LastOrDefault(f => f.Record.Tag == tag);

        public IManagedFragment FindById(int id) =>
            _added.LastOrDefault(f => f.Record.FragmentId == id) ?? _active.LastOrDefault(f => f.Record.FragmentId == id);

        public bool PopBackStackImmediate()
        {
            ExecutePendingTransactions();
            if (_backStack.Count == 0)
                return false;
            var transaction = _backStack[_backStack.Count - 1];
            _backStack.RemoveAt(_backStack.Count - 1);
            Reverse(transaction);
            return true;
        }

        public void PopBackStack() => Device.Post(() => PopBackStackImmediate());

        // Pops the entry that Commit numbered id, with those above it (Android's POP_BACK_STACK_INCLUSIVE).
        public void PopBackStack(int id) => Device.Post(() => { while (_backStack.Count > id && PopBackStackImmediate()) { } });

        // A <fragment> in a layout: created, added and given its view at once; the view goes where the tag stood.
        public static View InflateFragment(Context context, XmlAttributeSet attrs, ViewGroup parent)
        {
            var activity = context.AsActivity() ?? throw new InflateException("<fragment> needs an activity to inflate in");
            var name = attrs.GetRaw("name") ?? attrs.GetRaw("class") ?? throw new InflateException("<fragment> without a class name");
            var type = Device.AppTypes().FirstOrDefault(t => string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase))
                ?? throw new InflateException("Unknown fragment class " + name);
            var fragment = (IManagedFragment)Device.Invoke(() => Activator.CreateInstance(type));
            var engine = fragment is Android.Support.V4.App.Fragment ? activity.SupportFragments : activity.Fragments;
            var record = fragment.Record;
            record.FragmentId = attrs.GetId("id", parent.Id);
            record.ContainerId = parent.Id;
            record.Tag = attrs.GetRaw("tag");
            record.FromLayout = true;
            engine.AddFragment(fragment);
            var view = record.View;
            if (view != null && view.Id == View.NoId && attrs.GetId("id", View.NoId) is int id && id != View.NoId)
                view.Id = id;
            return view;
        }
    }
}
