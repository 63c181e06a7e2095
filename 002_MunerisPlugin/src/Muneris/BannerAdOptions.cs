/*
 * Options for loading a banner ad; they hold only the screen orientation.
 */
using UnityEngine;

namespace Muneris
{
	public class BannerAdOptions
	{
		public ScreenOrientation orientation;
	}
}
