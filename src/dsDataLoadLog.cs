/*
 * Holds a single table of numbered load steps with start and end times and a completion flag,
 * keyed on NMB. The table class adds typed create, add and find methods, and its row class gives
 * typed access to the five columns.
 */
using System;
using System.Data;

namespace NorroTix
{
    /// <summary>The steps of a data load, shown in the load log grid.</summary>
    public class dsDataLoadLog : DataSet
    {
        public dsDataLoadLog()
        {
            DataSetName = "dsDataLoadLog";
            Tables.Add(new dtDataLoadLogDataTable());
        }

        public dtDataLoadLogDataTable dtDataLoadLog { get { return (dtDataLoadLogDataTable)Tables["dtDataLoadLog"]; } }

        public class dtDataLoadLogDataTable : TypedTableBase<dtDataLoadLogRow>
        {
            public dtDataLoadLogDataTable()
            {
                TableName = "dtDataLoadLog";
                // Columns.Add returns the column, so NMB is created and made the key in one step;
                // this keeps NMB unique and non-null and lets FindByNMB use Rows.Find.
                PrimaryKey = new[] { Columns.Add("NMB", typeof(int)) };
                Columns.Add("Name", typeof(string));
                Columns.Add("DTStart", typeof(DateTime));
                Columns.Add("DTEnd", typeof(DateTime));
                Columns.Add("Complete", typeof(bool));
            }

            /// <summary>
            /// NewRow does not add the row to the table; AdddtDataLoadLogRow does, and throws
            /// ConstraintException on a duplicate NMB.
            /// </summary>
            public dtDataLoadLogRow NewdtDataLoadLogRow()
            {
                return (dtDataLoadLogRow)NewRow();
            }

            public void AdddtDataLoadLogRow(dtDataLoadLogRow row)
            {
                Rows.Add(row);
            }

            public dtDataLoadLogRow FindByNMB(int NMB)
            {
                // Rows.Find returns null when no row has that NMB.
                return (dtDataLoadLogRow)Rows.Find(NMB);
            }

            /// <summary>
            /// Together with NewRowFromBuilder this makes every row of the table a
            /// dtDataLoadLogRow, which the casts above rely on.
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(dtDataLoadLogRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new dtDataLoadLogRow(builder);
            }
        }

        public class dtDataLoadLogRow : DataRow
        {
            internal dtDataLoadLogRow(DataRowBuilder builder) : base(builder) { }

            /// <summary>
            /// Each getter casts directly, so reading a column still holding DBNull, such as DTEnd
            /// before a step ends, throws InvalidCastException.
            /// </summary>
            public int NMB { get { return (int)this["NMB"]; } set { this["NMB"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public DateTime DTStart { get { return (DateTime)this["DTStart"]; } set { this["DTStart"] = value; } }
            public DateTime DTEnd { get { return (DateTime)this["DTEnd"]; } set { this["DTEnd"] = value; } }
            public bool Complete { get { return (bool)this["Complete"]; } set { this["Complete"] = value; } }
        }
    }
}
