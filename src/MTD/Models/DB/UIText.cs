/*
 * Loads one ui_text row: the name identifies an interface string and the ten language columns hold
 * its translations. SQLite4Unity3d builds the object through the empty constructor.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    /// <summary>
    /// Maps this class to the "ui_text" table: the interface texts by name, one column per language.
    /// </summary>
    [Table("ui_text")]
    public class UIText : IDataAccessObject
    {
        public UIText()
        {
        }

        /// <summary>
        /// SQLite assigns the key on insert, and it is the only uniqueness rule, so the same name
        /// may appear in more than one row.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        [Column("ui_text_id")]
        public int UITextId
        {
            get; set;
        }

        /// <summary>
        /// The index speeds up filtering by name but does not make names unique, so a lookup that
        /// expects one row must cope with several rows or none.
        /// </summary>
        [Column("ui_text_name"), Indexed]
        public string UITextName
        {
            get; set;
        }

        /// <summary>
        /// A translation left unfilled comes back null.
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
