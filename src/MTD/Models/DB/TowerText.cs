/*
 * Carries one tower_text row. A tower id and a text type pick out the row, and each language has
 * its own string column, so a reader takes the property for the language it wants.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    /// <summary>
    /// Maps this class to the "tower_text" table: a tower's texts, one row per text type, one column per language.
    /// </summary>
    [Table("tower_text")]
    public class TowerText : IDataAccessObject
    {
        public TowerText()
        {
        }

        /// <summary>
        /// The generated id is the only unique key. Tower id and text type each have a
        /// single-column index rather than one index on the pair, and nothing makes their
        /// combination unique.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        [Column("tower_text_id")]
        public int TowerTextId
        {
            get; set;
        }

        [Column("tower_id"), Indexed]
        public int TowerId
        {
            get; set;
        }

        [Column("tower_text_type"), Indexed]
        public string TowerTextType
        {
            get; set;
        }

        /// <summary>
        /// A language column left empty in the table comes back as null, so any of these strings
        /// may be null.
        /// </summary>
        [Column("text_en")]
        public string TextEN
        {
            get; set;
        }

        [Column("text_zhtw")]
        public string TextZHTW
        {
            get; set;
        }

        [Column("text_zhcn")]
        public string TextZHCN
        {
            get; set;
        }

        [Column("text_fr")]
        public string TextFR
        {
            get; set;
        }

        [Column("text_ptbr")]
        public string TextPTBR
        {
            get; set;
        }

        [Column("text_jp")]
        public string TextJP
        {
            get; set;
        }

        [Column("text_kr")]
        public string TextKR
        {
            get; set;
        }

        [Column("text_thai")]
        public string TextThai
        {
            get; set;
        }

        [Column("text_german")]
        public string TextGerman
        {
            get; set;
        }

        [Column("text_spanish")]
        public string TextSpanish
        {
            get; set;
        }
    }
}
