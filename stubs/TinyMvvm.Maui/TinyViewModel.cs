// Stand-in for TinyMvvm.Maui's TinyViewModel: the page-model base whose lifecycle methods the
// TinyView calls, with the navigation parameter that the Navigation hands over.
using CommunityToolkit.Mvvm.ComponentModel;

namespace TinyMvvm;

public abstract class TinyViewModel : ObservableObject, IQueryAttributable
{
    internal bool HasAppeared;
    /// <summary>A navigation has handed this model its parameter (or null).</summary>
    internal bool ParameterSet;

    /// <summary>The object given to Navigation.NavigateTo(route, parameter) that led to this model's page.</summary>
    public object NavigationParameter { get; set; }

    public TinyNavigation Navigation => TinyNavigation.Current;

    public virtual Task Initialize() => Task.CompletedTask;
    public virtual Task OnFirstAppear() => Task.CompletedTask;
    public virtual Task OnAppearing() => Task.CompletedTask;
    public virtual Task OnDisappearing() => Task.CompletedTask;
    public virtual Task OnParameterSet() => Task.CompletedTask;
    public virtual Task OnApplicationSleep() => Task.CompletedTask;
    public virtual Task OnApplicationResume() => Task.CompletedTask;

    /// <summary>Shell hands the query of a navigation here; the TinyNavigation parameter travels in it.</summary>
    public virtual void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (query.TryGetValue(TinyNavigation.ParameterKey, out var value) && value is TinyNavigation.Pending pending)
            _ = TinyNavigation.Deliver(pending, this);
    }
}
