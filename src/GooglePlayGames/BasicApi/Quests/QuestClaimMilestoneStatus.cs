/*
 * Result of claiming a milestone; Success is 0, followed by failure reasons including an
 * already-claimed milestone.
 */
namespace GooglePlayGames.BasicApi.Quests
{
	public enum QuestClaimMilestoneStatus
	{
		Success,
		BadInput,
		InternalError,
		NotAuthorized,
		Timeout,
		MilestoneAlreadyClaimed,
		MilestoneClaimFailed
	}
}
