/*
 * XAML markup extension that turns a resource Name into a one-way binding on the indexer of the
 * shared LocalizationResourceManager instance.
 */
using CardScanner.Helpers;
using Microsoft.Maui.Platform;

namespace CardScanner.Extensions;

/// <summary>
/// Lets XAML pass the key directly, as in {Translate Title}, which sets Name.
/// </summary>
[ContentProperty("Name")]
internal class TranslateExtension : IMarkupExtension<BindingBase>
{
    #region Properties

    public string Name { get; set; }
    
    #endregion
    
    #region Other methods
    public BindingBase ProvideValue(IServiceProvider serviceProvider)
    {
        return new Binding
        {
            Mode = BindingMode.OneWay,
            Path = $"[{Name}]",
            Source = LocalizationResourceManager.Instance
        };
    }

    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    #endregion
}
