
/*
 * Plain record of one event's progress: its id, counters, last start time and Event data, with no
 * change notifications.
 */
using UnityEngine;
using MTD.Models;
using MTD.Services;
namespace MTD.Business{
public class UserEvent
{
	public int EventId { get; set; }
	public int KnomesCaught { get; set; }
	public int UltraStoneEarn { get; set; }

	public long LastStartTime { get; set; }
	public Event Event { get; set; }
}

}
