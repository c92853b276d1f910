#pragma warning disable 1591

namespace CardScanner
{
	/// <summary>
	/// This is not meant to be used programmatically by end developers. At runtime the <c>_Microsoft.Android.Resource.Designer</c> NuGet
	/// is used to do resource lookup.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "17.0.0.0")]
	public partial class Resource : _Microsoft.Android.Resource.Designer.ResourceConstant {
	}
}
#pragma warning restore 1591
