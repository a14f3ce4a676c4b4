using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace SharedResources
{
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	[DebuggerNonUserCode]
	internal class CommonStrings
	{
		private static ResourceManager resourceMan;

		private static CultureInfo resourceCulture;

		internal CommonStrings()
		{
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
				{
					ResourceManager manager = new ResourceManager("syZ7LKBQ11IID0v6vc.W0yXIRlskPmVjqlpXB", typeof(CommonStrings).Assembly);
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

		internal static string Text1
		{
			get
			{
				return ResourceManager.GetString(ResourceKey(2574), resourceCulture);
			}
		}

		internal static string Text2
		{
			get
			{
				return ResourceManager.GetString(ResourceKey(2592), resourceCulture);
			}
		}

		internal static string Text3
		{
			get
			{
				return ResourceManager.GetString(ResourceKey(2610), resourceCulture);
			}
		}

		internal static string Text4
		{
			get
			{
				return ResourceManager.GetString(ResourceKey(2628), resourceCulture);
			}
		}

		internal static string Text5
		{
			get
			{
				return ResourceManager.GetString(ResourceKey(2646), resourceCulture);
			}
		}

		internal static string Text6
		{
			get
			{
				return ResourceManager.GetString(ResourceKey(2664), resourceCulture);
			}
		}

		internal static string Text7
		{
			get
			{
				return ResourceManager.GetString(ResourceKey(2682), resourceCulture);
			}
		}

		internal static string Text8
		{
			get
			{
				return ResourceManager.GetString(ResourceKey(2700), resourceCulture);
			}
		}

		private static string ResourceKey(int id)
		{
			return (string)global::GVPNbjM0iF93SXaTkb.xZwkZqCH6Q56oN29Db.RKbMAHmicU(id);
		}
	}
}
