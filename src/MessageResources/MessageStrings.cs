using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace MessageResources
{
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	[DebuggerNonUserCode]
	internal class MessageStrings
	{
		private static ResourceManager resourceMan;

		private static CultureInfo resourceCulture;

		internal MessageStrings()
		{
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
				{
					ResourceManager manager = new ResourceManager("B1OBM6SJRKeJBq9thp.tw8MkwhmieSOfhJDS6", typeof(MessageStrings).Assembly);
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
				return ResourceManager.GetString(ResourceKey(3036), resourceCulture);
			}
		}

		internal static string Text3
		{
			get
			{
				return ResourceManager.GetString(ResourceKey(3056), resourceCulture);
			}
		}

		internal static string Text4
		{
			get
			{
				return ResourceManager.GetString(ResourceKey(3076), resourceCulture);
			}
		}

		internal static string Text5
		{
			get
			{
				return ResourceManager.GetString(ResourceKey(3096), resourceCulture);
			}
		}

		internal static string Text6
		{
			get
			{
				return ResourceManager.GetString(ResourceKey(3116), resourceCulture);
			}
		}

		internal static string Text7
		{
			get
			{
				return ResourceManager.GetString(ResourceKey(3136), resourceCulture);
			}
		}

		internal static string Text8
		{
			get
			{
				return ResourceManager.GetString(ResourceKey(3156), resourceCulture);
			}
		}

		internal static string Text9
		{
			get
			{
				return ResourceManager.GetString(ResourceKey(2592), resourceCulture);
			}
		}

		internal static string Text10
		{
			get
			{
				return ResourceManager.GetString(ResourceKey(2610), resourceCulture);
			}
		}

		internal static string Text11
		{
			get
			{
				return ResourceManager.GetString(ResourceKey(2628), resourceCulture);
			}
		}

		internal static string Text12
		{
			get
			{
				return ResourceManager.GetString(ResourceKey(2646), resourceCulture);
			}
		}

		internal static string Text13
		{
			get
			{
				return ResourceManager.GetString(ResourceKey(2664), resourceCulture);
			}
		}

		internal static string Text14
		{
			get
			{
				return ResourceManager.GetString(ResourceKey(2682), resourceCulture);
			}
		}

		internal static string Text15
		{
			get
			{
				return ResourceManager.GetString(ResourceKey(2700), resourceCulture);
			}
		}

		internal static string Text16
		{
			get
			{
				return ResourceManager.GetString(ResourceKey(3176), resourceCulture);
			}
		}

		private static string ResourceKey(int id)
		{
			return (string)global::GVPNbjM0iF93SXaTkb.xZwkZqCH6Q56oN29Db.RKbMAHmicU(id);
		}
	}
}
