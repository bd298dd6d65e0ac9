/*
 * Holds achievement identifier strings as compile-time constants; because they are const, their
 * values are baked into calling assemblies, so changing one means rebuilding the callers.
 */
using System;

public static class GooglePlayConstantsAndroid
{
	public const String achievement_born_to_fly = "ACHIEVEMENT_BORN_TO_FLY_ID";

	public const String achievement_collector = "ACHIEVEMENT_COLLECTOR_ID";

	public const String achievement_top_up = "ACHIEVEMENT_TOP_UP_ID";

	public const String achievement_rampage = "ACHIEVEMENT_RAMPAGE_ID";

	public const String achievement_thirsty = "ACHIEVEMENT_THIRSTY_ID";

	public const String achievement_learner = "ACHIEVEMENT_LEARNER_ID";

    
}
