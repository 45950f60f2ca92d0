/*
 * Defines four color conversion modes with fixed values zero through three.
 */
using UnityEngine;

namespace live2d
{
	public enum ColorConvertMethod{
		NONE = 0,
		SPECIFIC = 1,
		COLOR_LIST = 2,
		HSL = 3
	}

}
