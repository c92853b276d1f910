// Stand-in for CommunityToolkit.Maui's Popup (the API up to version 11): a view shown above a page by
// Page.ShowPopup and taken away by Close. Open popups are listed in PopupExtensions.OpenPopups.
namespace CommunityToolkit.Maui.Views;

[ContentProperty(nameof(Content))]
public class Popup : Element
{
    public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(Popup),
        propertyChanged: (b, o, n) =>
        {
            var popup = (Popup)b;
            if (o is View old)
                popup.RemoveLogicalChild(old);
            if (n is View content)
                popup.AddLogicalChild(content);
        });

    public View Content
    {
        get => (View)GetValue(ContentProperty);
        set => SetValue(ContentProperty, value);
    }

    public Color Color { get; set; }

    public bool CanBeDismissedByTappingOutsideOfPopup { get; set; } = true;

    public void Close(object result = null)
    {
        if (PopupExtensions.Remove(this))
            Parent = null;
    }
}

public static class PopupExtensions
{
    static readonly List<Popup> open = new();

    /// <summary>The popups shown and not closed yet, oldest first.</summary>
    public static IReadOnlyList<Popup> OpenPopups
    {
        get { lock (open) return open.ToArray(); }
    }

    public static void ShowPopup<TPopup>(this Page page, TPopup popup) where TPopup : Popup
    {
        popup.Parent = page;
        lock (open)
            open.Add(popup);
    }

    internal static bool Remove(Popup popup)
    {
        lock (open)
            return open.Remove(popup);
    }
}
