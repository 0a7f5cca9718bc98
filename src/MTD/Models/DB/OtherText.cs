/*
 * Maps rows of the other_text table, which hold text in parallel columns, text_en through
 * text_spanish. Each row is tagged with an other_text_type and a reference_id, both indexed, so
 * the same reference id can appear under different types.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    [Table("other_text")]
    public class OtherText : IDataAccessObject
    {
        public OtherText()
        {
        }

        [PrimaryKey, AutoIncrement]
        [Column("other_text_id")]
        public int OtherTextId
        {
            get;
            set;
        }

        [Column("other_text_type"), Indexed]
        public string OtherTextType
        {
            get;
            set;
        }

        /// <summary>
        /// reference_id and other_text_type each get their own single-column index, and no
        /// uniqueness is enforced on the pair.
        /// </summary>
        [Column("reference_id"), Indexed]
        public int ReferenceId
        {
            get;
            set;
        }

        /// <summary>
        /// These text columns carry no attribute beyond Column, so any of them may be null.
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
