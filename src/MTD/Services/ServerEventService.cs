using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Melsatra;
using MTD.Business;
using UnityEngine;

namespace MTD.Services
{
	/// <summary>
	/// Stands in for the special event schedule server. The schedule is server_events.json in the
	/// data folder, read on each call: a list of { "EventId", "Start", "End" } (dates, e.g.
	/// "2030-01-01T00:00:00Z"); the tower and enemy come from the game's event table. The current
	/// event is the first one that has not ended.
	/// </summary>
	public class ServerEventService
	{
		public class ScheduledEvent
		{
			public int EventId { get; set; }
			public DateTimeOffset Start { get; set; }
			public DateTimeOffset End { get; set; }
		}

		IUserService UserService
		{
			get { return SC.Resolve<IUserService>(); }
		}

		static ScheduledEvent Current
		{
			get
			{
				string path = Path.Combine(Application.persistentDataPath, "server_events.json");
				if (!File.Exists(path))
				{
					return null;
				}
				return JsonSerializer.Deserialize<List<ScheduledEvent>>(File.ReadAllText(path))
					.OrderBy(e => e.Start).FirstOrDefault(e => e.End > DateTimeOffset.UtcNow);
			}
		}

		Business.Event Event
		{
			get
			{
				UserEvent userEvent = EventOn ? UserService.GetUserEvent(EventId) : null;
				return userEvent != null ? userEvent.Event : null;
			}
		}

		public bool EventOn
		{
			get { return Current != null; }
		}

		public int EventId
		{
			get { return Current != null ? Current.EventId : 0; }
		}

		public int TowerId
		{
			get { return Event != null ? Event.TowerId : 0; }
		}

		public int EnemyId
		{
			get { return Event != null ? Event.EnemyId : 0; }
		}

		public bool IsEventWaitingStart()
		{
			ScheduledEvent current = Current;
			return current != null && current.Start > DateTimeOffset.UtcNow;
		}

		/// <summary>
		/// Seconds until the event starts while it waits, else until it ends; 0 with no event.
		/// </summary>
		public long GetEventRemainTime()
		{
			ScheduledEvent current = Current;
			if (current == null)
			{
				return 0;
			}
			DateTimeOffset until = current.Start > DateTimeOffset.UtcNow ? current.Start : current.End;
			return (long)(until - DateTimeOffset.UtcNow).TotalSeconds;
		}

		/// <summary>
		/// Whether the event enemy comes in this wave: by the appear chance of the event's rate type
		/// on the current map.
		/// </summary>
		public bool CanSpawnEnemy()
		{
			Business.Event gameEvent = Event;
			if (gameEvent == null)
			{
				return false;
			}
			UltraEnemyRate rate = UserService.GetUltraEnemyRate(gameEvent.EnemyRateType, UserService.UserData.CurrentMapId);
			return rate != null && UnityEngine.Random.value < rate.AppearChance;
		}
	}
}
