/*
 * Minimal IPopupSelectorItem implementation that holds only the Name string.
 */
namespace HRMobileAPIs.Commons
{
    public class PopupSelectorItem : IPopupSelectorItem
    {
        public string Name { get; set; }
    }
}
