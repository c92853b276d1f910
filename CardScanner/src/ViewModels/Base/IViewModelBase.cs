/*
 * View model contract that receives query attributes through IQueryAttributable. It exposes
 * navigation, an async initialize command, the busy state and an initialized flag.
 */
using CardScanner.Services.Navigation;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;


namespace CardScanner.ViewModels.Base
{
    public interface IViewModelBase : IQueryAttributable
    {
        INavigationRouteService NavigationService { get; }

        IAsyncRelayCommand InitializeAsyncCommand { get; }
        bool GetIsBusy();

        bool IsInitialized { get; }
    }
}
