using TinyMvvm;

namespace CardScanner;

public partial class StatementsHistoryPage : TinyView
{
    public StatementsHistoryPageModel viewModel;

    public StatementsHistoryPage(StatementsHistoryPageModel statementsHistoryPageModel)
    {
        InitializeComponent();
        viewModel = statementsHistoryPageModel;
        BindingContext = viewModel;
        topImgLogo.Margin = new Thickness(-60, 0, 0, 0);
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // The list is read from the local store each time the page shows, starting at page one.
        viewModel.UpdateListOfStatements();
    }

    private void statementsFilter_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The model pages by SelectedIndex, so a new filter reloads the list from page one.
        viewModel?.UpdateListOfStatements();
    }

    private void statementsList_RemainingItemsThresholdReached(object sender, EventArgs e)
    {
        // Appends the next page of ten; the model returns nothing once the pages run out.
        viewModel.AddItems();
    }
}
