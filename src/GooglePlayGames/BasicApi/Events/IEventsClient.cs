namespace GooglePlayGames.BasicApi.Events
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using GooglePlayGames.OurUtils;

    using UnityEngine;

    /// <summary>
    /// Provides access to all event-realted functionality for clients
    /// of Google Play Games.
    /// </summary>
    public interface IEventsClient
    {
        /// <summary>
        /// Fetches all events for the current player. This method will trigger an
        /// async fetch for the updated events from the server.
        /// </summary>
        /// <param name="source">
        /// The data source to request. Default is
        /// <see cref="GooglePlayGames.BasicApi.DataSource.ReadCacheOrNetwork"/>.
        /// </param>
        /// <param name="callback">
        /// Callback when events are loaded. The first parameter indicates
        /// a <see cref="ResponseStatus" />. The second parameter indicates the events.
        /// </param>
        void FetchAllEvents(
            DataSource source, Action<ResponseStatus, List<IEvent>> callback);

        /// <summary>
        /// Fetches the specified event. This method will trigger an
        /// async fetch for the updated events from the server.
        /// </summary>
        /// <param name="source">
        /// The data source to request. Default is
        /// <see cref="GooglePlayGames.BasicApi.DataSource.ReadCacheOrNetwork"/>.
        /// </param>
        /// <param name="eventId">The Event identifier.</param>
        /// <param name="callback">
        /// Callback when the event is loaded. The first parameter indicates
        /// a <see cref="ResponseStatus" />. The second parameter indicates
        /// an <see cref="IEvent" />.
        /// </param>
        void FetchEvent(DataSource source, string eventId, Action<ResponseStatus, IEvent> callback);

        /// <summary>
        /// Increments the event.
        /// </summary>
        /// <param name="eventId">Event identifier.</param>
        /// <param name="stepsToIncrement">Steps to increment.</param>
        void IncrementEvent(string eventId, uint stepsToIncrement);
    }
}
