/*
 * Decides whether the code runs under a designer, computing the answer on the first request and
 * caching it in a Lazy for every later call.
 */
using System;
using System.Windows;
using System.ComponentModel;

namespace Xceed.Utils.Licensing
{
	internal static class DesignerProperties
	{
		private static readonly Lazy<bool> _isInDesigneMode = new Lazy<bool>( FindIfInDesignMode );

		private static bool IsInDesignMode
		{
			get
			{
				return _isInDesigneMode.Value;
			}
		}

		private static bool FindIfInDesignMode()
		{
			Application app = Application.Current;
			// True when there is no current Application, or when it is exactly the base
			// Application type rather than a derived one.
			return ( app == null ) || ( app.GetType() == typeof( Application ) );
		}

		public static bool GetIsInDesignMode()
		{
			return IsInDesignMode;
		}
	}
}
