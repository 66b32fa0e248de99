// Stand-in for MoreMountains.NiceVibrations.MMVibrationManager (Nice Vibrations): a device's haptics: prints the type.
using System;
using UnityEngine;

namespace MoreMountains.NiceVibrations
{
	public static class MMVibrationManager
	{
		// The plugin takes its HapticTypes; that enum lives in the game's src, which this project cannot see,
		// so any enum value is taken.
		public static void Haptic(Enum type) => Host.Print("[Haptic] " + type);
	}
}
