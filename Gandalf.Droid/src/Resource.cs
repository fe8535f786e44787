#pragma warning disable 1591

namespace Gandalf.Droid {
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public class Resource : global::_Microsoft.Android.Resource.Designer.ResourceConstant {
		
		public Resource() {
		}
	}
}
