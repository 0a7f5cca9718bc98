/*
 * Maps rows of the schedule_notification table, each holding one text in three parallel columns,
 * text_en, text_zhtw and text_zhcn, under an auto-incremented id.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    [Table("schedule_notification")]
    public class ScheduleNotification : IDataAccessObject
    {
        public ScheduleNotification()
        {
        }

        [PrimaryKey, AutoIncrement]
        [Column("schedule_notification_id")]
        public int ScheduleNotificationId
        {
            get;
            set;
        }

        /// <summary>
        /// Unlike enemy_text and other_text, this table has only these three text columns.
        /// </summary>
        [Column("text_en")]
        public string TextEN
        {
            get;
            set;
        }

        [Column("text_zhtw")]
        public string TextZHTW
        {
            get;
            set;
        }

        [Column("text_zhcn")]
        public string TextZHCN
        {
            get;
            set;
        }
    }
}
