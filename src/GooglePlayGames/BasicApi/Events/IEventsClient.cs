/*
 * Event client contract: fetches report through callbacks that pair a ResponseStatus with the
 * result, while incrementing takes an unsigned step count and returns nothing.
 */
using GooglePlayGames.BasicApi;
using System;
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.Events
{
	public interface IEventsClient
	{
		void FetchAllEvents(DataSource source, Action<ResponseStatus, List<IEvent>> callback);

		void FetchEvent(DataSource source, string eventId, Action<ResponseStatus, IEvent> callback);

		void IncrementEvent(string eventId, uint stepsToIncrement);
	}
}
