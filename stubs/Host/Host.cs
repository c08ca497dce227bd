// THE START. Stand-in for the Android head: it creates the app for a device id, shows its pages
// as text, prints dialogs and answers them from typed input, and drives the controls by typed
// commands (see the README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using MarcTron.Plugin.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZenreLia.Host
{
    public class Host
    {
        private readonly Queue<(string Text, string[] Options, Action<string> Answer)> dialogs = new Queue<(string, string[], Action<string>)>();
        private MainLoop loop;
        private Page shown;
        private bool dialogPrinted;

        // How long one line's work may run before the next line is read.
        public double SettleSeconds { get; set; } = 4;

        public static void Main(string[] args)
        {
            string deviceId = args.Length > 0 ? args[0] : File.ReadAllText("/etc/machine-id").Trim();
            new Host().Run(deviceId, Console.In);
        }

        public void Run(string deviceId, TextReader input)
        {
            Start(deviceId);
            try
            {
                while (true)
                {
                    Task<string> next = Task.Run(input.ReadLine);
                    while (!next.IsCompleted)
                    {
                        loop.RunOne(50);
                        TrackPage();
                        PrintDialog();
                    }
                    if (next.Result == null || next.Result.Trim() == "quit")
                        return;
                    Line(next.Result);
                }
            }
            finally
            {
                Stop();
            }
        }

        // What the Android head does at launch, then the app's first work.
        public void Start(string deviceId)
        {
            loop = new MainLoop();
            SynchronizationContext.SetSynchronizationContext(loop);
            var platform = new HostPlatform(loop);
            Device.PlatformServices = platform;
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(platform);
            Directory.CreateDirectory(Path.GetDirectoryName(DbConstants.DatabasePath));
            Xamarin.Essentials.VersionTracking.CurrentVersion = typeof(App).Assembly.GetName().Version.ToString(3);
            MainPage.BackendConnectionString = MainPage.BackendConnectionString.Replace("203.0.113.10", Environment.GetEnvironmentVariable("ZENRELIA_BACKEND") ?? "127.0.0.1");
            Web.Start();
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
                dialogs.Enqueue(("[alert] " + alert.Title + "\n" + alert.Message, new[] { alert.Accept, alert.Cancel }.Where(b => b != null).ToArray(),
                    answer => alert.SetResult(answer == alert.Accept))));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, sheet) =>
                dialogs.Enqueue(("[choose] " + sheet.Title, sheet.Buttons.Append(sheet.Destruction).Append(sheet.Cancel).Where(b => b != null).ToArray(),
                    answer => sheet.SetResult(answer))));
            Application.Current = new App(deviceId);
            Settle();
        }

        public void Stop()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
        }

        // One typed line: a dialog's answer or a command, then the work it starts.
        public void Line(string line)
        {
            Console.WriteLine("> " + line);
            Do(line.Trim());
            Settle();
        }

        // Runs the app's work until it is done, a dialog waits, or the time is up.
        public void Settle(double? seconds = null)
        {
            DateTime until = DateTime.UtcNow.AddSeconds(seconds ?? SettleSeconds);
            while (DateTime.UtcNow < until && dialogs.Count == 0)
            {
                bool ran = loop.RunOne(50);
                TrackPage();
                if (!ran && loop.Operations == 0 && seconds == null)
                    break;
            }
            PrintDialog();
        }

        private void PrintDialog()
        {
            if (dialogs.Count == 0 || dialogPrinted)
                return;
            dialogPrinted = true;
            var dialog = dialogs.Peek();
            Console.WriteLine(dialog.Text);
            for (int i = 0; i < dialog.Options.Length; i++)
                Console.WriteLine($"  {i + 1}) {dialog.Options[i]}");
        }

        // A page that comes on top is shown: its dialogs may then appear.
        private void TrackPage()
        {
            Page top = ((NavigationPage)Application.Current.MainPage).CurrentPage;
            if (top == shown)
                return;
            if (shown != null)
                Console.Write(Show(shown));
            shown = top;
            top.IsPlatformEnabled = true;
            Console.WriteLine("-> " + top.GetType().Name);
        }

        private void Do(string line)
        {
            if (dialogs.Count > 0)
            {
                var dialog = dialogs.Dequeue();
                dialogPrinted = false;
                // Text that is not an option number is passed on as typed, so an action sheet here
                // can return a string that none of its buttons shows, which an Android action
                // sheet does not do.
                dialog.Answer(int.TryParse(line, out int n) && n >= 1 && n <= dialog.Options.Length ? dialog.Options[n - 1] : line);
                return;
            }
            string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return;
            object named = words.Length > 1 ? shown.FindByName<object>(words[1]) : null;
            string rest = words.Length > 2 ? words[2] : "";
            switch (words[0])
            {
                case "show":
                    Console.Write(Show(shown));
                    return;
                case "wait":
                    Settle(double.Parse(words[1]));
                    return;
                case "back":
                    // Pops straight off the navigation stack, skipping the page's
                    // OnBackButtonPressed, which the Android back button goes through first.
                    shown.Navigation.PopAsync();
                    return;
                case "tab" when shown is TabbedPage tabs:
                    tabs.CurrentPage = tabs.Children[int.Parse(words[1])];
                    return;
            }
            if (named is VisualElement element && !IsEnabled(element))
                Console.WriteLine(words[1] + " is disabled");
            else if (words[0] == "type" && named is Entry entry)
                entry.Text = rest;
            else if (words[0] == "enter" && named is Entry entered)
                entered.SendCompleted();
            else if (words[0] == "click" && named is Button button)
                button.SendClicked();
            else if (words[0] == "pick" && named is Picker picker)
                picker.SelectedIndex = int.TryParse(rest, out int index) ? index - 1 : picker.Items.IndexOf(rest);
            else if (words[0] == "switch" && named is SwitchCell switchCell)
                switchCell.On = rest == "on";
            else if (words[0] == "refresh" && named is RefreshView refreshView)
                refreshView.IsRefreshing = true;
            else if (words[0] == "tap" && named is TableSection section && int.TryParse(rest, out int row) && row >= 1 && row <= section.Count)
            {
                if (section[row - 1].IsEnabled)
                    typeof(Cell).GetMethod("OnTapped", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(section[row - 1], null);
                else
                    Console.WriteLine("row " + row + " is disabled");
            }
            else
                Console.WriteLine("unknown command or name: " + line);
        }

        private static bool IsEnabled(Element element)
        {
            for (; element != null; element = element.Parent)
                if (element is VisualElement visual && !visual.IsEnabled)
                    return false;
            return true;
        }

        // The page as text: what a person would read on it, each control under its x:Name.
        public static string Show(Page page)
        {
            var names = page.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                .Select(f => (Field: f.Name, Value: f.GetValue(page))).Where(f => f.Value is BindableObject && f.Value != page)
                .GroupBy(f => f.Value).ToDictionary(g => g.Key, g => g.First().Field);
            var text = new System.Text.StringBuilder();
            text.AppendLine("== " + page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : ": " + page.Title));
            Element content = page;
            if (page is TabbedPage tabs)
            {
                for (int i = 0; i < tabs.Children.Count; i++)
                    text.Append(tabs.Children[i] == tabs.CurrentPage ? $"[{i} {tabs.Children[i].Title}] " : $"{i} {tabs.Children[i].Title}  ");
                text.AppendLine(tabs.IsEnabled ? "" : "(disabled)");
                content = tabs.CurrentPage;
            }
            if (content is ContentPage contentPage)
                Write(contentPage.Content, names, text);
            return text.ToString();
        }

        private static void Write(Element element, Dictionary<object, string> names, System.Text.StringBuilder text)
        {
            if (element == null || element is VisualElement hidden && !hidden.IsVisible)
                return;
            string name = names.TryGetValue(element, out string n) ? n + ": " : "";
            string disabled = element is VisualElement visual && !visual.IsEnabled ? " (disabled)" : "";
            switch (element)
            {
                case Label label:
                    text.AppendLine("label " + name + label.Text);
                    return;
                case Entry entry:
                    text.AppendLine($"entry {name}\"{entry.Text}\" ({entry.Placeholder})");
                    return;
                case Button button:
                    text.AppendLine("button " + name + button.Text + disabled);
                    return;
                case Picker picker:
                    text.AppendLine($"picker {name}{picker.SelectedItem ?? picker.Title} [{string.Join(" | ", picker.Items)}]");
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        text.AppendLine("running " + name.TrimEnd(' ', ':'));
                    return;
                case MTAdView banner:
                    text.AppendLine("banner " + name.TrimEnd(' ', ':'));
                    return;
                case RefreshView refresh when refresh.IsRefreshing:
                    text.AppendLine("refreshing " + name.TrimEnd(' ', ':'));
                    break;
                case TableView table:
                    foreach (TableSection section in table.Root)
                    {
                        text.AppendLine($"section {name}{(names.TryGetValue(section, out string s) ? s + ": " : "")}{section.Title}");
                        for (int i = 0; i < section.Count; i++)
                        {
                            Cell cell = section[i];
                            string cellName = names.TryGetValue(cell, out string c) ? c + ": " : "";
                            if (cell is SwitchCell switchCell)
                                text.AppendLine($"  switch {cellName}{switchCell.Text} {(switchCell.On ? "on" : "off")}");
                            else if (cell is TextCell textCell)
                                text.AppendLine($"  {i + 1}. {textCell.Text} | {textCell.Detail}{(cell.IsEnabled ? "" : " (disabled)")}");
                        }
                    }
                    return;
            }
            foreach (Element child in ((IElementController)element).LogicalChildren)
                Write(child, names, text);
        }
    }
}
