// The device of the Android stand-in: starts the app, prints its screen as text, and reads a user's input a line at a time.
using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;

namespace Device
{
    public static class Program
    {
        const string Usage = "commands: tap ID|TEXT, longtap ID|TEXT, type ID TEXT, pick ID|dialog INDEX|TEXT, menu TITLE, back, screen, quit";

        // device [--app FOLDER] [--screen WIDTHxHEIGHT]; the data folder is the Personal folder (HOME).
        public static int Main(string[] args)
        {
            string appFolder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../../001_syrarix"));
            int width = 480, height = 800;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--app")
                    appFolder = Path.GetFullPath(args[i + 1]);
                else if (args[i] == "--screen")
                {
                    var size = args[i + 1].Split('x');
                    width = int.Parse(size[0]);
                    height = int.Parse(size[1]);
                }
            }

            Android.App.Device.Configure(typeof(SyraRix.SyraRixlication).Assembly, appFolder, width, height);
            Console.WriteLine(Usage);
            // Each screen of the start is shown as it comes up.
            string shown = null;
            Action<Activity> show = activity => Console.Write(shown = Screen());
            Android.App.Device.ActivityShown += show;
            Run(() => Android.App.Device.Start());
            Android.App.Device.ActivityShown -= show;
            if (Screen() != shown)
                Print(Console.Out);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0)
                    continue;
                if (line == "quit")
                    break;
                Console.WriteLine("> " + line);
                Run(() => Execute(line));
                Print(Console.Out);
                if (Android.App.Device.IsClosed)
                {
                    Console.WriteLine("(the app has closed)");
                    break;
                }
            }
            Android.App.Device.Shutdown();
            return 0;
        }

        static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
            }
        }

        public static void Execute(string line)
        {
            var command = line.Split(new[] { ' ' }, 2);
            var argument = command.Length > 1 ? command[1].Trim() : "";
            switch (command[0])
            {
                case "tap":
                    Android.App.Device.Tap(Find(argument));
                    break;
                case "longtap":
                    Android.App.Device.LongTap(Find(argument));
                    break;
                case "type":
                    var parts = argument.Split(new[] { ' ' }, 2);
                    Android.App.Device.Type(Find(parts[0]), parts.Length > 1 ? parts[1] : "");
                    break;
                case "pick":
                    Pick(argument);
                    break;
                case "menu":
                    if (!Android.App.Device.ChooseMenuItem(argument))
                        throw new ArgumentException("no menu item " + argument);
                    break;
                case "back":
                    Android.App.Device.Back();
                    break;
                case "screen":
                    break;
                default:
                    throw new ArgumentException(Usage);
            }
        }

        static View Find(string idOrText)
        {
            var view = Android.App.Device.FindView(idOrText);
            // "ID N" names the Nth (from 0) view of that id, as the rows of a list repeat their ids.
            var space = idOrText.LastIndexOf(' ');
            if (view == null && space > 0 && int.TryParse(idOrText.Substring(space + 1), out int n))
                view = Android.App.Device.ShownViews(Android.App.Device.ScreenRoot).Where(v => Android.App.Device.IdName(v.Id) == idOrText.Substring(0, space)).ElementAtOrDefault(n);
            if (view == null)
                throw new ArgumentException("nothing on the screen is called " + idOrText);
            return view;
        }

        static void Pick(string argument)
        {
            var parts = argument.Split(new[] { ' ' }, 2);
            var choice = parts.Length > 1 ? parts[1].Trim() : "";
            int index;
            bool byIndex = int.TryParse(choice, out index);
            if (parts[0] == "dialog")
            {
                if (byIndex)
                    Android.App.Device.PickDialogItem(index);
                else
                    Android.App.Device.PickDialogItem(choice);
                return;
            }
            var view = Find(parts[0]);
            if (!byIndex)
            {
                var options = view is Spinner spinner ? Android.App.Device.SpinnerOptions(spinner).ToList() : Rows(view).Select(Android.App.Device.TextOf).ToList();
                index = options.FindIndex(o => o.Trim().Equals(choice, StringComparison.OrdinalIgnoreCase));
                if (index < 0)
                    index = options.FindIndex(o => o.IndexOf(choice, StringComparison.OrdinalIgnoreCase) >= 0);
                if (index < 0)
                    throw new ArgumentException(parts[0] + " has no item " + choice);
            }
            Android.App.Device.Pick(view, index);
        }

        static System.Collections.Generic.List<View> Rows(View list)
        {
            var group = (ViewGroup)list;
            return Enumerable.Range(0, group.ChildCount).Select(group.GetChildAt).ToList();
        }

        static string Screen()
        {
            var text = new StringWriter();
            Print(text, false);
            return text.ToString();
        }

        public static void Print(TextWriter output)
        {
            Print(output, true);
        }

        static void Print(TextWriter output, bool withToasts)
        {
            var activity = Android.App.Device.CurrentActivity;
            if (activity == null)
                return;
            output.WriteLine("== " + activity.GetType().Name + (string.IsNullOrEmpty(Android.App.Device.Title) ? "" : " \"" + Android.App.Device.Title + "\""));
            PrintTree(output, Android.App.Device.ContentView);
            var menu = Android.App.Device.MenuItems().Where(i => i.IsVisible).Select(Android.App.Device.MenuItemTitle).ToList();
            if (menu.Count > 0)
                output.WriteLine("  menu: " + string.Join(" | ", menu));
            foreach (var dialog in Android.App.Device.Dialogs)
            {
                output.WriteLine("-- dialog" + (string.IsNullOrEmpty(dialog.Title) ? "" : " \"" + dialog.Title + "\""));
                PrintTree(output, dialog.Window.DecorView);
            }
            if (withToasts)
            {
                foreach (var toast in Android.App.Device.TakeToasts())
                    output.WriteLine("toast: " + toast);
                foreach (var intent in Android.App.Device.TakeExternalIntents())
                    output.WriteLine("intent: " + intent);
            }
        }

        static void PrintTree(TextWriter output, View root)
        {
            var shown = Android.App.Device.ShownViews(root).ToList();
            foreach (var view in shown)
            {
                if (InsideList(view, root))
                    continue;
                var line = Describe(view);
                if (line != null)
                    output.WriteLine("  " + line);
                if (view is AdapterView && !(view is Spinner) || view is Android.Support.V7.Widget.RecyclerView)
                {
                    var rows = Rows(view);
                    for (int i = 0; i < rows.Count; i++)
                        output.WriteLine("    " + i + ": " + Android.App.Device.TextOf(rows[i]) + Checked(Android.App.Device.ShownViews(rows[i]).FirstOrDefault(v => v is CompoundButton || v is ICheckable) ?? rows[i]));
                }
            }
        }

        // Rows of lists and the views of spinners are printed by their list.
        static bool InsideList(View view, View root)
        {
            for (var parent = view.Parent as View; parent != null && parent != root.Parent; parent = parent.Parent as View)
                if (parent is AdapterView || parent is Android.Support.V7.Widget.RecyclerView)
                    return true;
            return false;
        }

        static string Checked(View view)
        {
            if (view is CompoundButton button)
                return button.Checked ? " [x]" : " [ ]";
            if (view is ICheckable checkable)
                return checkable.Checked ? " [x]" : " [ ]";
            return "";
        }

        static string Describe(View view)
        {
            var id = Android.App.Device.IdName(view.Id);
            var name = (id == null ? "" : id + " ") + view.GetType().Name;
            var state = (view.Enabled ? "" : " (disabled)") + Checked(view);
            switch (view)
            {
                case Spinner spinner:
                    return name + " = \"" + Android.App.Device.TextOf(spinner) + "\" of " + Android.App.Device.SpinnerOptions(spinner).Count + state;
                case AdapterView list:
                    return name + " (" + list.ChildCount + " rows)" + state;
                case Android.Support.V7.Widget.RecyclerView recycler:
                    return name + " (" + recycler.ChildCount + " rows)" + state;
                case EditText edit:
                    return name + " \"" + edit.Text + "\"" + (edit.Text.Length == 0 && !string.IsNullOrEmpty(edit.Hint) ? " (hint \"" + edit.Hint + "\")" : "")
                        + (string.IsNullOrEmpty(edit.Error) ? "" : " (error \"" + edit.Error + "\")") + state;
                case TextView text:
                    return id == null && string.IsNullOrWhiteSpace(text.Text) ? null : name + " \"" + text.Text + "\"" + state;
                case DatePicker picker:
                    return name + " \"" + picker.DateTime.ToString("yyyy-MM-dd") + "\"" + state;
                case ImageView image:
                    return id == null ? null : name + state;
                case SignaturePad.SignaturePadView pad:
                    return name + (pad.IsBlank ? " (blank)" : " (signed)") + state;
                case ViewGroup group:
                    return null;
                default:
                    return id == null ? null : name + state;
            }
        }
    }
}
