/*
 * Maps rows of the enemy_text table, each holding one text for an enemy in parallel columns,
 * text_en through text_spanish. A row is tagged by enemy_id and enemy_text_type, so one enemy can
 * have rows of several types.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    [Table("enemy_text")]
    public class EnemyText : IDataAccessObject
    {
        public EnemyText()
        {
        }

        [PrimaryKey, AutoIncrement]
        [Column("enemy_text_id")]
        public int EnemyTextId
        {
            get;
            set;
        }

        /// <summary>
        /// Indexed adds a separate single-column index when the table is created. It does not make
        /// values unique, so duplicate enemy and type pairs are accepted.
        /// </summary>
        [Column("enemy_id"), Indexed]
        public int EnemyId
        {
            get;
            set;
        }

        [Column("enemy_text_type"), Indexed]
        public string EnemyTextType
        {
            get;
            set;
        }

        /// <summary>
        /// Each text column is an independent string with no NotNull attribute, so any one of them
        /// can be null.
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

        [Column("text_fr")]
        public string TextFR
        {
            get;
            set;
        }

        [Column("text_ptbr")]
        public string TextPTBR
        {
            get;
            set;
        }

        [Column("text_jp")]
        public string TextJP
        {
            get;
            set;
        }

        [Column("text_kr")]
        public string TextKR
        {
            get;
            set;
        }
        [Column("text_thai")]
        public string TextThai
        {
            get;
            set;
        }
        [Column("text_german")]
        public string TextGerman
        {
            get;
            set;
        }
        [Column("text_spanish")]
        public string TextSpanish
        {
            get;
            set;
        }
    }
}
