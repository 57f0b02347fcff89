/*
 * Returns a copy of a colour with only its alpha replaced.
 */
using UnityEngine;

namespace VeldeNia.Common
{
	public static class ColorExtensions
	{
		public static Color SetA( this Color color, float alpha )
		{
			color.a = alpha;
			return color;
		}
	}
}
