/*
 * Moves rows between Classif tables in the database and Soils tables, sending every statement
 * through DBEngine. SoilsTableAdapter reads a whole or filtered table into a fresh table from
 * Soils.NewTable. It turns pending changes into insert, update and delete commands located by the
 * primary key's original values. Update runs one table's commands; TableAdapterManager.UpdateAll
 * runs those of several tables in one transaction, ordered by Soils.SavedTables. The per-table
 * classes only fix the table name, and the CL_SOILTableAdapters classes add filtered reads.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using DRARARO_Utils;

namespace NorroTix.SoilsTableAdapters
{
    /// <summary>
    /// Reads and writes one table of the Soils dataset through DBEngine, which alone reaches the
    /// database; Connection is kept for the callers that set it.
    /// </summary>
    public class SoilsTableAdapter
    {
        /// <summary>
        /// Names both the Classif table in the SQL and the dataset table that UpdateAll looks up,
        /// so it must match a Definitions entry.
        /// </summary>
        internal readonly string TableName;

        protected SoilsTableAdapter(string tableName)
        {
            TableName = tableName;
        }

        /// <summary>
        /// No method in this file uses Connection.
        /// </summary>
        public SqlConnection Connection { get; set; } = new SqlConnection();

        /// <summary>
        /// An empty condition gives "select * from Classif.X " and so returns every row.
        /// </summary>
        public Soils.SoilsDataTable GetData()
        {
            return Select("", null, null);
        }

        /// <summary>Replaces the rows of the table with those of the database.</summary>
        public int Fill(DataTable table)
        {
            // Clear drops the rows, pending changes included, before the database copy is loaded;
            // the count is taken after the load.
            table.Clear();
            table.Load(GetData().CreateDataReader());
            return table.Rows.Count;
        }

        /// <summary>Writes the added, changed and deleted rows of the table in one transaction.</summary>
        public int Update(DataTable table)
        {
            // Rows are written in table order, inserts and deletes mixed. AcceptChanges runs only
            // after ExecTran returns, so a failed write leaves the table's changes pending. The
            // result is the number of commands, one per changed row, not rows affected.
            List<SqlCommand> commands = UpdateCommands(table, DataRowState.Added | DataRowState.Modified | DataRowState.Deleted);
            DBEngine.ExecTran(commands);
            table.AcceptChanges();
            return commands.Count;
        }

        /// <summary>
        /// condition is pasted as SQL text after the table name, while names and values become
        /// parameters; the result is a new table outside any dataset.
        /// </summary>
        protected Soils.SoilsDataTable Select(string condition, string[] names, object[] values)
        {
            Soils.SoilsDataTable table = Soils.NewTable(TableName);
            // Load puts the reader's columns into NewTable's columns by name, so the table keeps
            // its key from Definitions.
            table.Load(DBEngine.GetDataTable(CommandType.Text, "select * from Classif." + TableName + " " + condition, names, values)
                .CreateDataReader());
            return table;
        }

        internal List<SqlCommand> UpdateCommands(DataTable table, DataRowState states)
        {
            List<SqlCommand> commands = new List<SqlCommand>();
            string[] columns = table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray();
            string[] key = table.PrimaryKey.Select(c => c.ColumnName).ToArray();
            // The where clause compares the key with its original values under o_ names, so an
            // update can change the key itself. For CL_TEXTURE_PATTERN it reads " where CLP_ID =
            // @o_CLP_ID and CLT_ID = @o_CLT_ID".
            string where = " where " + string.Join(" and ", key.Select(c => c + " = @o_" + c));
            string[] originalNames = key.Select(c => "o_" + c).ToArray();
            // The bitwise test keeps rows whose state is one of the flags asked for; UpdateAll
            // asks for deletes separately from the rest.
            foreach (DataRow row in table.Rows.Cast<DataRow>().Where(r => (r.RowState & states) != 0))
            {
                // A deleted row's current values cannot be read (row[c] throws
                // DeletedRowInaccessibleException), and an added row has no Original version. Each
                // case therefore gets an empty array.
                object[] current = row.RowState == DataRowState.Deleted ? new object[0] : columns.Select(c => row[c]).ToArray();
                object[] original = row.RowState == DataRowState.Added ? new object[0]
                    : key.Select(c => row[c, DataRowVersion.Original]).ToArray();
                // Insert writes every column, key included, from the row, so key values must be
                // set before saving. Update sets every column and then binds current values
                // followed by original key values. For CL_PATTERN: "update Classif.CL_PATTERN set
                // CLP_ID = @CLP_ID, CLP_PATTERN = @CLP_PATTERN where CLP_ID = @o_CLP_ID". Delete
                // binds only the original key.
                if (row.RowState == DataRowState.Added)
                    commands.Add(DBEngine.CreateCommand(CommandType.Text, "insert into Classif." + TableName + " (" + string.Join(", ", columns)
                        + ") values (" + string.Join(", ", columns.Select(c => "@" + c)) + ")", columns, current));
                else if (row.RowState == DataRowState.Modified)
                    commands.Add(DBEngine.CreateCommand(CommandType.Text, "update Classif." + TableName + " set "
                        + string.Join(", ", columns.Select(c => c + " = @" + c)) + where,
                        columns.Concat(originalNames).ToArray(), current.Concat(original).ToArray()));
                else
                    commands.Add(DBEngine.CreateCommand(CommandType.Text, "delete from Classif." + TableName + where, originalNames, original));
            }
            return commands;
        }
    }

    /// <summary>
    /// Each subclass only passes its table name. CL_SOIL_SUBKIND_ADJ has no property in
    /// TableAdapterManager, so its changes are written only through its own Update.
    /// </summary>
    public class CL_FACTOR_TYPE_VAL_RANGETableAdapter : SoilsTableAdapter { public CL_FACTOR_TYPE_VAL_RANGETableAdapter() : base("CL_FACTOR_TYPE_VAL_RANGE") { } }
    public class CL_FACTOR_TYPE_VALUETableAdapter : SoilsTableAdapter { public CL_FACTOR_TYPE_VALUETableAdapter() : base("CL_FACTOR_TYPE_VALUE") { } }
    public class CL_FACTOR_TYPETableAdapter : SoilsTableAdapter { public CL_FACTOR_TYPETableAdapter() : base("CL_FACTOR_TYPE") { } }
    public class CL_GEO_INDEXTableAdapter : SoilsTableAdapter { public CL_GEO_INDEXTableAdapter() : base("CL_GEO_INDEX") { } }
    public class CL_PATTERNTableAdapter : SoilsTableAdapter { public CL_PATTERNTableAdapter() : base("CL_PATTERN") { } }
    public class CL_SOIL_CLASSTableAdapter : SoilsTableAdapter { public CL_SOIL_CLASSTableAdapter() : base("CL_SOIL_CLASS") { } }
    public class CL_SOIL_GROUP_FACTORTableAdapter : SoilsTableAdapter { public CL_SOIL_GROUP_FACTORTableAdapter() : base("CL_SOIL_GROUP_FACTOR") { } }
    public class CL_SOIL_GROUP_TYPETableAdapter : SoilsTableAdapter { public CL_SOIL_GROUP_TYPETableAdapter() : base("CL_SOIL_GROUP_TYPE") { } }
    public class CL_SOIL_GROUPTableAdapter : SoilsTableAdapter { public CL_SOIL_GROUPTableAdapter() : base("CL_SOIL_GROUP") { } }
    public class CL_SOIL_KINDTableAdapter : SoilsTableAdapter { public CL_SOIL_KINDTableAdapter() : base("CL_SOIL_KIND") { } }
    public class CL_SOIL_SUBKIND_ADJTableAdapter : SoilsTableAdapter { public CL_SOIL_SUBKIND_ADJTableAdapter() : base("CL_SOIL_SUBKIND_ADJ") { } }
    public class CL_SOIL_SUBKINDTableAdapter : SoilsTableAdapter { public CL_SOIL_SUBKINDTableAdapter() : base("CL_SOIL_SUBKIND") { } }
    public class CL_TEXTURE_PATTERNTableAdapter : SoilsTableAdapter { public CL_TEXTURE_PATTERNTableAdapter() : base("CL_TEXTURE_PATTERN") { } }
    public class CL_TEXTURETableAdapter : SoilsTableAdapter { public CL_TEXTURETableAdapter() : base("CL_TEXTURE") { } }
    public class CL_UNITTableAdapter : SoilsTableAdapter { public CL_UNITTableAdapter() : base("CL_UNIT") { } }

    /// <summary>Writes the changes of a Soils dataset: parents before children, deletes the other way round.</summary>
    public class TableAdapterManager
    {
        /// <summary>
        /// Properties start null, and a table whose adapter is left null is skipped by UpdateAll
        /// and keeps its pending changes.
        /// </summary>
        public CL_FACTOR_TYPE_VAL_RANGETableAdapter CL_FACTOR_TYPE_VAL_RANGETableAdapter { get; set; }
        public CL_FACTOR_TYPE_VALUETableAdapter CL_FACTOR_TYPE_VALUETableAdapter { get; set; }
        public CL_FACTOR_TYPETableAdapter CL_FACTOR_TYPETableAdapter { get; set; }
        public CL_GEO_INDEXTableAdapter CL_GEO_INDEXTableAdapter { get; set; }
        public CL_PATTERNTableAdapter CL_PATTERNTableAdapter { get; set; }
        public CL_SOIL_CLASSTableAdapter CL_SOIL_CLASSTableAdapter { get; set; }
        public CL_SOIL_GROUP_FACTORTableAdapter CL_SOIL_GROUP_FACTORTableAdapter { get; set; }
        public CL_SOIL_GROUP_TYPETableAdapter CL_SOIL_GROUP_TYPETableAdapter { get; set; }
        public CL_SOIL_GROUPTableAdapter CL_SOIL_GROUPTableAdapter { get; set; }
        public CL_SOIL_KINDTableAdapter CL_SOIL_KINDTableAdapter { get; set; }
        public CL_SOIL_SUBKINDTableAdapter CL_SOIL_SUBKINDTableAdapter { get; set; }
        public CL_TEXTURE_PATTERNTableAdapter CL_TEXTURE_PATTERNTableAdapter { get; set; }
        public CL_TEXTURETableAdapter CL_TEXTURETableAdapter { get; set; }
        public CL_UNITTableAdapter CL_UNITTableAdapter { get; set; }

        public int UpdateAll(Soils dataSet)
        {
            SoilsTableAdapter[] all = { CL_FACTOR_TYPE_VAL_RANGETableAdapter, CL_FACTOR_TYPE_VALUETableAdapter, CL_FACTOR_TYPETableAdapter,
                CL_GEO_INDEXTableAdapter, CL_PATTERNTableAdapter, CL_SOIL_CLASSTableAdapter, CL_SOIL_GROUP_FACTORTableAdapter,
                CL_SOIL_GROUP_TYPETableAdapter, CL_SOIL_GROUPTableAdapter, CL_SOIL_KINDTableAdapter, CL_SOIL_SUBKINDTableAdapter,
                CL_TEXTURE_PATTERNTableAdapter, CL_TEXTURETableAdapter, CL_UNITTableAdapter };
            // SavedTables fixes the order regardless of the array's order; FirstOrDefault takes
            // the adapter whose TableName matches, and names with no adapter drop out.
            List<SoilsTableAdapter> ordered = Soils.SavedTables
                .Select(name => all.FirstOrDefault(a => a != null && a.TableName == name)).Where(a => a != null).ToList();
            List<SqlCommand> commands = new List<SqlCommand>();
            foreach (SoilsTableAdapter adapter in ordered)
                commands.AddRange(adapter.UpdateCommands(dataSet.Tables[adapter.TableName], DataRowState.Added | DataRowState.Modified));
            // Deletes run in reverse, so when both are deleted, subkinds go before their group and
            // no child is left pointing at a missing parent.
            for (int i = ordered.Count - 1; i >= 0; i--)
                commands.AddRange(ordered[i].UpdateCommands(dataSet.Tables[ordered[i].TableName], DataRowState.Deleted));
            // All commands share one transaction. If it throws, no AcceptChanges runs and the
            // dataset still holds every change.
            DBEngine.ExecTran(commands);
            foreach (SoilsTableAdapter adapter in ordered)
                dataSet.Tables[adapter.TableName].AcceptChanges();
            // Counts commands, one per written row across all tables.
            return commands.Count;
        }
    }
}

namespace NorroTix.CL_SOILTableAdapters
{
    /// <summary>Active (STATUS 'A') soil classes.</summary>
    public class CL_SOIL_CLASSTableAdapter : SoilsTableAdapters.CL_SOIL_CLASSTableAdapter
    {
        public DataTable GetActualData()
        {
            // STATUS 'A' is written into the text; this method has no parameters.
            return Select("where STATUS = 'A'", null, null);
        }
    }

    /// <summary>Active textures of a type; CL_TEXTURE_CLT_TYPE_ALL (0) gives every type.</summary>
    public class CL_TEXTURETableAdapter : SoilsTableAdapters.CL_TEXTURETableAdapter
    {
        public DataTable GetActualData(byte CLT_TYPE)
        {
            // When the argument equals Const.CL_TEXTURE_CLT_TYPE_ALL, the first test is true for
            // each row and the type filter drops out; otherwise only rows of that CLT_TYPE come
            // back.
            return Select("where STATUS = 'A' and (@CLT_TYPE = " + Const.CL_TEXTURE_CLT_TYPE_ALL + " or CLT_TYPE = @CLT_TYPE)",
                new[] { "CLT_TYPE" }, new object[] { CLT_TYPE });
        }
    }

    /// <summary>The patterns linked to a texture.</summary>
    public class CL_PATTERNTableAdapter : SoilsTableAdapters.CL_PATTERNTableAdapter
    {
        public DataTable GetActualData(int CLT_ID)
        {
            // Goes through the CL_TEXTURE_PATTERN link rows, so a texture with no links gives an
            // empty table.
            return Select("where CLP_ID in (select CLP_ID from Classif.CL_TEXTURE_PATTERN where CLT_ID = @CLT_ID)",
                new[] { "CLT_ID" }, new object[] { CLT_ID });
        }
    }

    /// <summary>
    /// Adds nothing to its base; Fill, GetData and Update work on CL_SOIL_SUBKIND_ADJ.
    /// </summary>
    public class CL_SOIL_SUBKIND_ADJTableAdapter : SoilsTableAdapters.CL_SOIL_SUBKIND_ADJTableAdapter { }
}
