/*
 * Contract for a settable Name string, implemented by PopupSelectorItem and Branch.
 */
namespace HRMobileAPIs.Commons
{
    public interface IPopupSelectorItem
    {
        string Name { get; set; }
    }
}
