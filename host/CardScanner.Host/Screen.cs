// Stand-in for the phone's screen and fingers: shows what the current page draws (texts, entries,
// buttons, switches, pickers, rows, popups, alerts, snackbars) and passes taps, typing, scrolls and
// pulls to the pages' own controls, bindings and commands.
using System.Collections;
using System.Reflection;
using System.Text;
using System.Windows.Input;
using CommunityToolkit.Maui.Views;
using Mopups.Services;
using Telerik.Maui.Controls;

namespace CardScanner.Host;

/// <summary>One thing on the screen the user can act on; Index is the number shown.</summary>
public sealed record ScreenItem(int Index, string Kind, string Text, object Target, Action Tap);

public static class Screen
{
    static readonly Dictionary<ItemsView, Dictionary<object, View>> rows = new();
    public static List<ScreenItem> Items { get; private set; } = new();

    /// <summary>The page in front: the Shell's or NavigationPage's current page, or the top modal page.</summary>
    public static Page CurrentPage => HostPlatform.Ui(() =>
    {
        Page p = HostPlatform.Window?.Page;
        if (p?.Navigation.ModalStack.LastOrDefault() is Page modal) p = modal;
        while (true)
        {
            var next = p switch { Shell s => s.CurrentPage, NavigationPage n => n.CurrentPage, FlyoutPage f => f.Detail, TabbedPage t => t.CurrentPage, _ => null };
            if (next == null || next == p) return p;
            p = next;
        }
    });

    /// <summary>The screen as text; also numbers the items that Tap/Type/Toggle/Pick refer to.</summary>
    public static string Describe() => HostPlatform.Ui(() =>
    {
        var sb = new StringBuilder();
        var items = new List<ScreenItem>();
        var page = CurrentPage;
        var shell = HostPlatform.Window?.Page as Shell;
        sb.AppendLine($"== {page?.GetType().Name} \"{page?.Title}\"");
        var popups = Popups;
        if (popups.Count == 0 && shell?.FlyoutIsPresented == true)
        {
            sb.AppendLine("-- menu");
            Walk(shell.FlyoutContent as Element ?? shell.FlyoutHeader as Element, 1, sb, items);
        }
        else if (popups.Count == 0 && page != null)
        {
            foreach (var t in page.ToolbarItems) Add(sb, items, 1, "menu item", t.Text, t, () => ((IMenuItemController)t).Activate());
            Walk(page, 1, sb, items);
        }
        foreach (var popup in popups)
        {
            sb.AppendLine($"-- popup {popup.GetType().Name}");
            Walk(popup, 1, sb, items);
        }
        lock (HostPlatform.Snackbars)
        {
            HostPlatform.Snackbars.RemoveAll(s => s.Until <= DateTime.Now);
            foreach (var s in HostPlatform.Snackbars)
            {
                sb.AppendLine($"-- snackbar \"{s.Bar.Text}\"");
                if (s.Bar.ActionButtonText != null && s.Bar.Action != null)
                    Add(sb, items, 0, "snackbar action", s.Bar.ActionButtonText, s.Bar, () => { lock (HostPlatform.Snackbars) HostPlatform.Snackbars.Remove(s); s.Bar.Action(); });
            }
        }
        lock (HostPlatform.Alerts)
            foreach (var a in HostPlatform.Alerts)
                sb.AppendLine($"-- alert \"{a.Title}\" \"{a.Message}\" answers: {string.Join(" | ", a.Buttons)}");
        Items = items;
        return sb.ToString();
    });

    static List<Element> Popups => MopupService.Instance.PopupStack.Cast<Element>().Concat(PopupExtensions.OpenPopups.Cast<Element>()).ToList();

    static void Add(StringBuilder sb, List<ScreenItem> items, int depth, string kind, string text, object target, Action tap)
    {
        var item = new ScreenItem(items.Count + 1, kind, text, target, tap);
        items.Add(item);
        sb.AppendLine($"{new string(' ', depth * 2)}[{item.Index}] {kind} \"{text}\"");
    }

    /// <summary>Lists what e shows; quiet leaves out labels already named by an enclosing tap area.</summary>
    static void Walk(Element e, int depth, StringBuilder sb, List<ScreenItem> items, bool quiet = false)
    {
        if (e == null || e is VisualElement { IsVisible: false }) return;
        string pad = new(' ', depth * 2);
        var tap = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
        if (tap != null && e is not Button)
        {
            var texts = string.Join(" ", Texts(e));
            if (texts == "") texts = string.Join(" ", All(e, visible: true).OfType<Image>().Select(i => (i.Source as FileImageSource)?.File));
            Add(sb, items, depth, Disabled((View)e) ? "tap (disabled)" : "tap", texts.Length > 60 ? texts[..57] + "..." : texts, e, () => Tapped(tap, (View)e));
            depth++;
            quiet = texts.Length <= 60;
        }
        switch (e)
        {
            case Label l when !string.IsNullOrWhiteSpace(l.Text ?? l.FormattedText?.ToString()):
                if (!quiet) sb.AppendLine($"{pad}\"{l.Text ?? l.FormattedText}\"");
                return;
            case Button b:
                Add(sb, items, depth, b.IsEnabled ? "button" : "button (disabled)", b.Text ?? b.AutomationId ?? (b.ImageSource as FileImageSource)?.File, b, () => ((IButtonController)b).SendClicked()); return;
            case ImageButton ib:
                Add(sb, items, depth, ib.IsEnabled ? "button" : "button (disabled)", ib.AutomationId ?? (ib.Source as FileImageSource)?.File, ib, () => ((IButtonController)ib).SendClicked()); return;
            case InputView i:
                Add(sb, items, depth, (i is Entry { IsPassword: true } ? "password" : "entry") + $" ({i.Placeholder}) =", Shown(i), i, null);
                // The control draws its message under the field while the value is invalid.
                if (i is RadEntry { IsValueValid: false, ValidationErrorMessage: { Length: > 0 } message })
                    sb.AppendLine($"{new string(' ', depth * 2 + 2)}! \"{message}\"");
                return;
            case Switch s:
                Add(sb, items, depth, "switch", s.IsToggled ? "on" : "off", s, () => s.IsToggled = !s.IsToggled); return;
            case CheckBox c:
                Add(sb, items, depth, "checkbox", c.IsChecked ? "on" : "off", c, () => c.IsChecked = !c.IsChecked); return;
            case Picker p:
                Add(sb, items, depth, $"picker ({p.Title}) options: {string.Join(" | ", Options((IEnumerable)p.ItemsSource ?? p.Items))} =", p.SelectedItem?.ToString(), p, null); return;
            case ActivityIndicator { IsRunning: true }:
                sb.AppendLine($"{pad}(busy)"); return;
            case ItemsView iv:
                WalkRows(iv, depth, sb, items); return;
        }
        if (e.GetType().GetProperty("IsToggled") is { PropertyType.Name: "Boolean" } toggled)
        {
            Add(sb, items, depth, "switch", (bool)toggled.GetValue(e) ? "on" : "off", e, () => toggled.SetValue(e, !(bool)toggled.GetValue(e)));
            return;
        }
        if (e.GetType().GetProperty("SelectedIndex") is { } index && e.GetType().GetProperty("ItemsSource")?.GetValue(e) is IEnumerable options)
        {
            Add(sb, items, depth, $"choice options: {string.Join(" | ", Options(options))} =", index.GetValue(e)?.ToString(), e, null);
            return;
        }
        foreach (var child in ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>())
            Walk(child, depth, sb, items, quiet);
    }

    static void WalkRows(ItemsView iv, int depth, StringBuilder sb, List<ScreenItem> items)
    {
        if (!rows.TryGetValue(iv, out var views)) rows[iv] = views = new();
        var list = iv.ItemsSource?.Cast<object>().ToList() ?? new();
        if (list.Count == 0 && iv.EmptyView != null)
            sb.AppendLine($"{new string(' ', depth * 2)}\"{(iv.EmptyView as Label)?.Text ?? iv.EmptyView}\"");
        foreach (var item in list)
        {
            if (!views.TryGetValue(item, out var view))
            {
                var template = iv.ItemTemplate is DataTemplateSelector sel ? sel.SelectTemplate(item, iv) : iv.ItemTemplate;
                view = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                view.BindingContext = item;
                view.Parent = iv;
                views[item] = view;
            }
            var select = iv as SelectableItemsView;
            var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            Add(sb, items, depth, "row", string.Join(" ", Texts(view)), item, () =>
            {
                if (tap != null) Tapped(tap, view);
                else if (select != null && select.SelectionMode != SelectionMode.None) select.SelectedItem = item;
            });
            foreach (var child in ((IVisualTreeElement)view).GetVisualChildren().OfType<Element>())
                Walk(child, depth + 1, sb, items, quiet: true);
        }
    }

    static IEnumerable<string> Options(IEnumerable source) =>
        source?.Cast<object>().Select(o => o?.ToString()) ?? Enumerable.Empty<string>();

    /// <summary>The texts shown inside an element (its labels, buttons and entries).</summary>
    static IEnumerable<string> Texts(Element e) =>
        All(e, visible: true).Select(x => x switch { Label l => l.Text ?? l.FormattedText?.ToString(), Button b => b.Text, InputView i => Shown(i), _ => null })
            .Where(t => !string.IsNullOrWhiteSpace(t));

    /// <summary>An entry's text as drawn: a password as dots while it is hidden.</summary>
    static string Shown(InputView i) => i is Entry { IsPassword: true, Text: { } t } ? new string('•', t.Length) : i.Text;

    /// <summary>Not enabled, or drawn in a colour the app's resources name as disabled (a greyed tile).</summary>
    static bool Disabled(View v) => !v.IsEnabled || v.BackgroundColor != null
        && ((IEnumerable<KeyValuePair<string, object>>)typeof(ResourceDictionary).GetProperty("MergedResources", BindingFlags.Instance | BindingFlags.NonPublic)
            .GetValue(Application.Current.Resources)).Any(r => r.Key.EndsWith("Disabled") && v.BackgroundColor.Equals(r.Value));

    static void Tapped(TapGestureRecognizer tap, View view) =>
        typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tap, new object[] { view, null });

    /// <summary>Finds an item by its number, or by its text or a part of it ("quoted" for a text that is a number).</summary>
    public static ScreenItem Find(string what)
    {
        if (Items.Count == 0) Describe();
        if (int.TryParse(what, out int n)) return Items.FirstOrDefault(i => i.Index == n);
        if (what.Length > 1 && what[0] == '"' && what[^1] == '"') what = what[1..^1];
        return Items.FirstOrDefault(i => string.Equals(i.Text, what, StringComparison.OrdinalIgnoreCase))
            ?? Items.FirstOrDefault(i => $"{i.Kind} {i.Text}".Contains(what, StringComparison.OrdinalIgnoreCase));
    }

    public static bool Tap(string what) => Act(what, i => i.Tap?.Invoke());

    public static bool Type(string what, string text) => Find(what)?.Target is InputView && Act(what, i => ((InputView)i.Target).Text = text);

    /// <summary>The keyboard's Enter key in an entry.</summary>
    public static bool Enter(string what) => Find(what)?.Target is Entry && Act(what, i => ((Entry)i.Target).SendCompleted());

    /// <summary>Chooses an option of a picker or choice control by its text or number (from 0).</summary>
    public static bool Pick(string what, string option) => Act(what, i =>
    {
        var source = i.Target is Picker p ? (IEnumerable)p.ItemsSource ?? p.Items : (IEnumerable)i.Target.GetType().GetProperty("ItemsSource").GetValue(i.Target);
        var options = Options(source).ToList();
        int index = int.TryParse(option, out int n) ? n : options.FindIndex(o => string.Equals(o, option, StringComparison.OrdinalIgnoreCase));
        i.Target.GetType().GetProperty("SelectedIndex").SetValue(i.Target, index);
    });

    static bool Act(string what, Action<ScreenItem> act)
    {
        // An open alert or action sheet takes every touch until it is answered.
        lock (HostPlatform.Alerts) if (HostPlatform.Alerts.Count > 0) return false;
        var item = Find(what);
        if (item == null) return false;
        HostPlatform.Ui(() => act(item));
        return true;
    }

    /// <summary>Answers the oldest open alert or action sheet with one of its buttons.</summary>
    public static bool Answer(string button)
    {
        PendingAlert alert;
        lock (HostPlatform.Alerts) alert = HostPlatform.Alerts.FirstOrDefault();
        var choice = alert?.Buttons.FirstOrDefault(b => string.Equals(b, button, StringComparison.OrdinalIgnoreCase))
            ?? alert?.Buttons.FirstOrDefault(b => b.Contains(button, StringComparison.OrdinalIgnoreCase));
        if (choice == null) return false;
        HostPlatform.Dispatcher.Dispatch(() => alert.Answer(choice));
        return true;
    }

    /// <summary>Opens the Shell's flyout menu.</summary>
    public static void Menu() => HostPlatform.Ui(() => { if (HostPlatform.Window.Page is Shell s) s.FlyoutIsPresented = true; });

    /// <summary>The Back key: it cancels an open alert or action sheet, else goes to the activity.</summary>
    public static void Back()
    {
        PendingAlert alert;
        lock (HostPlatform.Alerts) alert = HostPlatform.Alerts.FirstOrDefault();
        if (alert != null) HostPlatform.Dispatcher.Dispatch(() => alert.Answer(alert.Buttons.LastOrDefault()));
        else HostPlatform.Ui(() => HostPlatform.Activity.PressBack());
    }

    /// <summary>A code in front of the scanner: the Datalogic trigger on a Datalogic device, else the
    /// camera view of the current page (from the camera's own thread).</summary>
    public static bool Scan(string text)
    {
        if (HostPlatform.Options.IsDatalogic)
        {
            Task.Run(() => Com.Datalogic.Decode.BarcodeManager.PressTrigger(text)).Wait();
            return true;
        }
        var cameras = HostPlatform.Ui(() => All(CurrentPage).Where(e => e is ZXing.Net.Maui.Controls.CameraBarcodeReaderView or BarcodeScanning.CameraView && ((VisualElement)e).IsVisible).ToList());
        foreach (var camera in cameras) Task.Run(() => camera.GetType().GetMethod("Detect").Invoke(camera, new object[] { text })).Wait();
        return cameras.Count > 0;
    }

    /// <summary>A finger scrolls the lists in front to their end: each asks for more as its last items show.</summary>
    public static bool Scroll() => Gesture(() => All(Front, visible: true).OfType<ItemsView>()
        .Where(v => v.RemainingItemsThreshold >= 0 && v.ItemsSource?.Cast<object>().Any() == true), v => v.SendRemainingItemsThresholdReached());

    /// <summary>A finger pulls the lists in front down: the RefreshView starts refreshing and runs its command.</summary>
    public static bool Refresh() => Gesture(() => All(Front, visible: true).OfType<RefreshView>().Where(r => r.IsEnabled), r => r.IsRefreshing = true);

    static Element Front => Popups.LastOrDefault() ?? CurrentPage;

    static bool Gesture<T>(Func<IEnumerable<T>> find, Action<T> act)
    {
        lock (HostPlatform.Alerts) if (HostPlatform.Alerts.Count > 0) return false;
        return HostPlatform.Ui(() => { var targets = find().ToList(); targets.ForEach(act); return targets.Count > 0; });
    }

    static IEnumerable<Element> All(Element e, bool visible = false) =>
        e == null || visible && e is VisualElement { IsVisible: false } ? Enumerable.Empty<Element>()
            : ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>().SelectMany(c => All(c, visible)).Prepend(e);
}
