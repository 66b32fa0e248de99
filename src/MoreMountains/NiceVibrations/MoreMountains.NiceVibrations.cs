/*
 * Names seven haptic kinds, with implicit values 0 to 6 in order.
 */
namespace MoreMountains.NiceVibrations
{
	public enum HapticTypes
	{
		Selection,
		Success,
		Warning,
		Failure,
		LightImpact,
		MediumImpact,
		HeavyImpact
	}
}
