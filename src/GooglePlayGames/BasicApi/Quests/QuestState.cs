/*
 * Quest lifecycle states numbered from 1, so Upcoming is 1 and Failed is 6.
 */
namespace GooglePlayGames.BasicApi.Quests
{
	public enum QuestState
	{
		Upcoming = 1,
		Open,
		Accepted,
		Completed,
		Expired,
		Failed
	}
}
