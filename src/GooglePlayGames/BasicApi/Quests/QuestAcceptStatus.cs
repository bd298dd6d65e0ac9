/*
 * Result of accepting a quest; Success is 0 and each failure reason follows in declaration order.
 */
namespace GooglePlayGames.BasicApi.Quests
{
	public enum QuestAcceptStatus
	{
		Success,
		BadInput,
		InternalError,
		NotAuthorized,
		Timeout,
		QuestNoLongerAvailable,
		QuestNotStarted
	}
}
