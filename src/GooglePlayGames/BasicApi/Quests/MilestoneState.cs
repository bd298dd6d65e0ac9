/*
 * Milestone progress states; numbering starts at 1 and counts up, so Claimed is 4 and zero matches
 * none.
 */
namespace GooglePlayGames.BasicApi.Quests
{
	public enum MilestoneState
	{
		NotStarted = 1,
		NotCompleted,
		CompletedNotClaimed,
		Claimed
	}
}
