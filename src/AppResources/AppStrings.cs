using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace AppResources
{
	[DebuggerNonUserCode]
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	internal class AppStrings
	{
		private static ResourceManager resourceMan;

		private static CultureInfo resourceCulture;

		internal AppStrings()
		{
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
				{
					ResourceManager manager = new ResourceManager("tqPn3okYfCDAYe1rtE.dS8FrrDgiHC1nnpeOM", typeof(AppStrings).Assembly);
					resourceMan = manager;
				}
				return resourceMan;
			}
		}

		internal static CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}

		internal static string AppTitle
		{
			get
			{
				return ResourceManager.GetString(ResourceKey(2718), resourceCulture);
			}
		}

		internal static string Text1
		{
			get
			{
				return ResourceManager.GetString(ResourceKey(2738), resourceCulture);
			}
		}

		internal static string Text2
		{
			get
			{
				return ResourceManager.GetString(ResourceKey(2758), resourceCulture);
			}
		}

		internal static string Text3
		{
			get
			{
				return ResourceManager.GetString(ResourceKey(2792), resourceCulture);
			}
		}

		internal static string Text4
		{
			get
			{
				return ResourceManager.GetString(ResourceKey(2812), resourceCulture);
			}
		}

		internal static Icon Icon1
		{
			get
			{
				object @object = ResourceManager.GetObject(ResourceKey(2844), resourceCulture);
				return (Icon)@object;
			}
		}

		internal static Icon Icon2
		{
			get
			{
				object @object = ResourceManager.GetObject(ResourceKey(2856), resourceCulture);
				return (Icon)@object;
			}
		}

		internal static Icon Icon3
		{
			get
			{
				object @object = ResourceManager.GetObject(ResourceKey(2876), resourceCulture);
				return (Icon)@object;
			}
		}

		internal static Icon Icon4
		{
			get
			{
				object @object = ResourceManager.GetObject(ResourceKey(2896), resourceCulture);
				return (Icon)@object;
			}
		}

		internal static Icon Icon5
		{
			get
			{
				object @object = ResourceManager.GetObject(ResourceKey(2916), resourceCulture);
				return (Icon)@object;
			}
		}

		internal static string Text5
		{
			get
			{
				return ResourceManager.GetString(ResourceKey(2942), resourceCulture);
			}
		}

		internal static string Text6
		{
			get
			{
				return ResourceManager.GetString(ResourceKey(2976), resourceCulture);
			}
		}

		internal static string Version
		{
			get
			{
				return ResourceManager.GetString(ResourceKey(3000), resourceCulture);
			}
		}

		internal static string Text7
		{
			get
			{
				return ResourceManager.GetString(ResourceKey(3018), resourceCulture);
			}
		}

		private static string ResourceKey(int id)
		{
			return (string)global::GVPNbjM0iF93SXaTkb.xZwkZqCH6Q56oN29Db.RKbMAHmicU(id);
		}
	}
}
