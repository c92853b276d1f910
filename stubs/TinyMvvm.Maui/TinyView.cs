// Stand-in for TinyMvvm.Maui's TinyView: a ContentPage that forwards its appearing, disappearing and
// navigation parameter to the TinyViewModel it has as BindingContext; a page first shown without a
// navigation (a Shell's first page, a page pushed directly) gets OnParameterSet with no parameter.
namespace TinyMvvm;

public abstract class TinyView : ContentPage
{
    protected TinyView()
    {
        Appearing += async (s, e) =>
        {
            if (BindingContext is not TinyViewModel vm)
                return;
            await TinyNavigation.DeliverOnAppearing(this, vm);
            Task firstAppear = Task.CompletedTask;
            if (!vm.HasAppeared)
            {
                vm.HasAppeared = true;
                if (!vm.ParameterSet)
                    await TinyNavigation.Deliver(new TinyNavigation.Pending(GetType().Name, null), vm);
                await vm.Initialize();
                firstAppear = vm.OnFirstAppear();
            }
            await vm.OnAppearing();
            await firstAppear;
        };
        Disappearing += async (s, e) =>
        {
            if (BindingContext is TinyViewModel vm)
                await vm.OnDisappearing();
        };
    }
}
