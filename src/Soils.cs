/*
 * Builds the soil classifier dataset from two string tables. The constructor turns each
 * Definitions entry into a table through NewTable, then links the parent and child columns listed
 * in RelationColumns. NewTable parses each column spec (NAME or NAME:type, with a leading * for
 * key columns). CL_SOIL and the table adapters also call it whenever they need a fresh, empty
 * table of one name, so every such table has the same columns and key. SavedTables gives
 * TableAdapterManager the table names in Definitions order, which is the order it writes in.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace NorroTix
{
    /// <summary>
    /// Typed dataset of the soil classifiers: the tables of db/schema.sql with their columns in the same
    /// order, keys and relations, plus VERSION_TABLE that only FOD files carry.
    /// </summary>
    public class Soils : DataSet
    {
        /// <summary>Table name, then its columns as NAME or NAME:type; a leading * marks the key.</summary>
        static readonly string[][] Definitions =
        {
            new[] { "CL_UNIT", "*CLU_ID:int", "CLU_CODE", "CLU_NOTE" },
            new[] { "CL_FACTOR_TYPE", "*FT_ID:int", "FT_NAME", "FT_CODE", "FT_NOTE", "FT_VAL_MIN:decimal", "FT_VAL_MAX:decimal",
                "FT_VAL_INCREMENT:decimal", "FT_VAL_PREC:int", "FT_VAL_SCALE:int", "CLU_ID:int" },
            new[] { "CL_FACTOR_TYPE_VALUE", "*FTV_ID:int", "FT_ID:int", "FTV_VALUE" },
            new[] { "CL_SOIL_CLASS", "*SC_ID:int", "SC_NAME", "STATUS" },
            new[] { "CL_TEXTURE", "*CLT_ID:int", "CLT_NAME", "CLT_TYPE:byte", "CLT_IMAGE:byte[]", "CLT_BL_R:int", "CLT_BL_G:int",
                "CLT_BL_B:int", "STATUS" },
            new[] { "CL_PATTERN", "*CLP_ID:int", "CLP_PATTERN" },
            new[] { "CL_TEXTURE_PATTERN", "*CLP_ID:int", "*CLT_ID:int" },
            new[] { "CL_SOIL_KIND", "*SK_ID:int", "SC_ID:int", "SK_GROUP", "SK_SUBGROUP1", "SK_SUBGROUP2", "SK_TYPE1", "SK_TYPE2",
                "SK_KIND", "CLT_ID:int", "STATUS", "DATE_ARCH:DateTime", "ARCHIVER" },
            new[] { "CL_SOIL_GROUP_TYPE", "*GT_ID:int", "GT_NAME", "STATUS" },
            new[] { "CL_SOIL_GROUP", "*SG_ID:int", "SK_ID:int", "GT_ID:int", "STATUS", "DATE_ARCH:DateTime", "ARCHIVER" },
            new[] { "CL_SOIL_GROUP_FACTOR", "*SG_ID:int", "*FT_ID:int", "STATUS", "DATE_ARCH:DateTime", "ARCHIVER" },
            new[] { "CL_SOIL_SUBKIND", "*SS_ID:int", "SG_ID:int", "SS_NAME", "CLT_ID:int", "CLT_BORE_ID:int", "SS_FC_R:int",
                "SS_FC_G:int", "SS_FC_B:int", "SS_ENABLE:bool", "SS_DESCR", "STATUS", "DATE_ARCH:DateTime", "ARCHIVER" },
            new[] { "CL_FACTOR_TYPE_VAL_RANGE", "*VR_ID:int", "SS_ID:int", "FT_ID:int", "VR_MIN:decimal", "VR_MAX:decimal", "STATUS" },
            new[] { "CL_GEO_INDEX", "*GI_ID:int", "GI_NAME", "GI_NOTE", "GI_CODE", "GI_CODE_UNI", "CLT_ID:int", "GI_COLOR_R:int",
                "GI_COLOR_G:int", "GI_COLOR_B:int", "GI_ORDER:int", "STATUS", "DATE_ARCH:DateTime", "ARCHIVER" },
            new[] { "CL_SOIL_SUBKIND_ADJ", "*SSA_ID:int", "SSA_NAME", "SSA_DESCR", "STATUS", "CREATOR", "DATE_CR:DateTime" },
            new[] { "VERSION_TABLE", "*PARAM_NAME", "VER_NUM:int" },
        };

        /// <summary>Parent table.column, then child table.column.</summary>
        static readonly string[,] RelationColumns =
        {
            { "CL_UNIT.CLU_ID", "CL_FACTOR_TYPE.CLU_ID" },
            { "CL_FACTOR_TYPE.FT_ID", "CL_FACTOR_TYPE_VALUE.FT_ID" },
            { "CL_FACTOR_TYPE.FT_ID", "CL_SOIL_GROUP_FACTOR.FT_ID" },
            { "CL_FACTOR_TYPE.FT_ID", "CL_FACTOR_TYPE_VAL_RANGE.FT_ID" },
            { "CL_SOIL_CLASS.SC_ID", "CL_SOIL_KIND.SC_ID" },
            { "CL_TEXTURE.CLT_ID", "CL_SOIL_KIND.CLT_ID" },
            { "CL_TEXTURE.CLT_ID", "CL_TEXTURE_PATTERN.CLT_ID" },
            { "CL_PATTERN.CLP_ID", "CL_TEXTURE_PATTERN.CLP_ID" },
            { "CL_SOIL_KIND.SK_ID", "CL_SOIL_GROUP.SK_ID" },
            { "CL_SOIL_GROUP_TYPE.GT_ID", "CL_SOIL_GROUP.GT_ID" },
            { "CL_SOIL_GROUP.SG_ID", "CL_SOIL_GROUP_FACTOR.SG_ID" },
            { "CL_SOIL_GROUP.SG_ID", "CL_SOIL_SUBKIND.SG_ID" },
            { "CL_TEXTURE.CLT_ID", "CL_SOIL_SUBKIND.CLT_ID" },
            { "CL_TEXTURE.CLT_ID", "CL_SOIL_SUBKIND.CLT_BORE_ID" },
            { "CL_SOIL_SUBKIND.SS_ID", "CL_FACTOR_TYPE_VAL_RANGE.SS_ID" },
        };

        /// <summary>
        /// Maps the suffix after ':' in a column spec to its CLR type: "FT_VAL_MIN:decimal" gives a
        /// decimal column, and "FT_NAME", with no suffix, gives string. A suffix missing from this
        /// map makes NewTable throw KeyNotFoundException.
        /// </summary>
        static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>
        {
            { "int", typeof(int) }, { "decimal", typeof(decimal) }, { "DateTime", typeof(DateTime) },
            { "byte[]", typeof(byte[]) }, { "byte", typeof(byte) }, { "bool", typeof(bool) },
        };

        /// <summary>The tables written by TableAdapterManager, parents before children.</summary>
        internal static IEnumerable<string> SavedTables
        {
            // Definitions lists every parent table of RelationColumns before its children (CL_UNIT
            // before CL_FACTOR_TYPE, CL_SOIL_GROUP before CL_SOIL_SUBKIND), so reordering
            // Definitions changes the save order. Dropping CL_SOIL_SUBKIND_ADJ and VERSION_TABLE
            // leaves the 14 tables that TableAdapterManager has adapters for.
            get { return Definitions.Select(d => d[0]).Where(n => n != "CL_SOIL_SUBKIND_ADJ" && n != "VERSION_TABLE"); }
        }

        public Soils()
        {
            DataSetName = "Soils";
            Namespace = "http://tempuri.org/Soils.xsd";
            // All tables must exist before the relations below, because Column finds them by name
            // in Tables.
            foreach (string[] definition in Definitions)
                Tables.Add(NewTable(definition[0]));
            // Each of the 15 pairs also gets a foreign key constraint from Relations.Add. While
            // EnforceConstraints is on, a child row whose non-null key has no parent row in this
            // dataset is rejected.
            for (int i = 0; i < RelationColumns.GetLength(0); i++)
                Relations.Add(Column(RelationColumns[i, 0]), Column(RelationColumns[i, 1]));
        }

        DataColumn Column(string tableAndColumn)
        {
            // "CL_UNIT.CLU_ID" splits into table CL_UNIT and column CLU_ID. A misspelled table or
            // column gives null, and the Relations.Add call that receives it then throws.
            string[] parts = tableAndColumn.Split('.');
            return Tables[parts[0]].Columns[parts[1]];
        }

        /// <summary>A new empty table of this dataset's structure.</summary>
        internal static SoilsDataTable NewTable(string name)
        {
            // CL_SOIL_SUBKIND_ADJ alone gets the subclass with a typed row; every other name gets
            // a plain SoilsDataTable whose rows are DataRow.
            SoilsDataTable table = name == "CL_SOIL_SUBKIND_ADJ" ? new CL_SOIL_SUBKIND_ADJDataTable() : new SoilsDataTable();
            table.TableName = name;
            List<DataColumn> key = new List<DataColumn>();
            // First throws InvalidOperationException for a name not in Definitions; Skip(1) passes
            // over the table name itself.
            foreach (string column in Definitions.First(d => d[0] == name).Skip(1))
            {
                // "*FT_ID:int" trims to "FT_ID:int" and splits into FT_ID and int. The key test
                // below looks at the untrimmed spec, which still starts with '*'.
                string[] parts = column.TrimStart('*').Split(':');
                DataColumn dataColumn = table.Columns.Add(parts[0], parts.Length > 1 ? Types[parts[1]] : typeof(string));
                if (column.StartsWith("*"))
                    key.Add(dataColumn);
            }
            // Key columns keep their spec order, so CL_TEXTURE_PATTERN is keyed on (CLP_ID,
            // CLT_ID) and CL_SOIL_GROUP_FACTOR on (SG_ID, FT_ID). Setting PrimaryKey makes those
            // columns unique and non-null, and the adapters build their where clauses from it.
            table.PrimaryKey = key.ToArray();
            return table;
        }

        /// <summary>
        /// Each property looks its table up by name on every call; all but CL_SOIL_SUBKIND_ADJ are
        /// typed as plain DataTable.
        /// </summary>
        public DataTable CL_UNIT { get { return Tables["CL_UNIT"]; } }
        public DataTable CL_FACTOR_TYPE { get { return Tables["CL_FACTOR_TYPE"]; } }
        public DataTable CL_FACTOR_TYPE_VALUE { get { return Tables["CL_FACTOR_TYPE_VALUE"]; } }
        public DataTable CL_SOIL_CLASS { get { return Tables["CL_SOIL_CLASS"]; } }
        public DataTable CL_TEXTURE { get { return Tables["CL_TEXTURE"]; } }
        public DataTable CL_PATTERN { get { return Tables["CL_PATTERN"]; } }
        public DataTable CL_TEXTURE_PATTERN { get { return Tables["CL_TEXTURE_PATTERN"]; } }
        public DataTable CL_SOIL_KIND { get { return Tables["CL_SOIL_KIND"]; } }
        public DataTable CL_SOIL_GROUP_TYPE { get { return Tables["CL_SOIL_GROUP_TYPE"]; } }
        public DataTable CL_SOIL_GROUP { get { return Tables["CL_SOIL_GROUP"]; } }
        public DataTable CL_SOIL_GROUP_FACTOR { get { return Tables["CL_SOIL_GROUP_FACTOR"]; } }
        public DataTable CL_SOIL_SUBKIND { get { return Tables["CL_SOIL_SUBKIND"]; } }
        public DataTable CL_FACTOR_TYPE_VAL_RANGE { get { return Tables["CL_FACTOR_TYPE_VAL_RANGE"]; } }
        public DataTable CL_GEO_INDEX { get { return Tables["CL_GEO_INDEX"]; } }
        /// <summary>
        /// The cast holds because NewTable creates CL_SOIL_SUBKIND_ADJDataTable for this name.
        /// </summary>
        public CL_SOIL_SUBKIND_ADJDataTable CL_SOIL_SUBKIND_ADJ { get { return (CL_SOIL_SUBKIND_ADJDataTable)Tables["CL_SOIL_SUBKIND_ADJ"]; } }
        public DataTable VERSION_TABLE { get { return Tables["VERSION_TABLE"]; } }

        public class SoilsDataTable : TypedTableBase<DataRow>
        {
            protected override DataTable CreateInstance()
            {
                // DataTable calls CreateInstance when it needs a new table of the same type, as in
                // Clone or Copy. Rebuilding through NewTable(TableName) returns the subclass again
                // for CL_SOIL_SUBKIND_ADJ, with the columns and key from Definitions.
                return NewTable(TableName);
            }
        }

        public class CL_SOIL_SUBKIND_ADJDataTable : SoilsDataTable
        {
            /// <summary>
            /// GetRowType and NewRowFromBuilder together make NewRow, Load and similar calls create
            /// CL_SOIL_SUBKIND_ADJRow, which the typed properties below and any casts of this
            /// table's rows rely on.
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(CL_SOIL_SUBKIND_ADJRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new CL_SOIL_SUBKIND_ADJRow(builder);
            }
        }

        public class CL_SOIL_SUBKIND_ADJRow : DataRow
        {
            internal CL_SOIL_SUBKIND_ADJRow(DataRowBuilder builder) : base(builder) { }

            /// <summary>
            /// Both getters cast directly, so reading a DBNull value throws InvalidCastException;
            /// IsSSA_DESCRNull is the check for SSA_DESCR, and SSA_NAME has none.
            /// </summary>
            public string SSA_NAME { get { return (string)this["SSA_NAME"]; } set { this["SSA_NAME"] = value; } }
            public string SSA_DESCR { get { return (string)this["SSA_DESCR"]; } set { this["SSA_DESCR"] = value; } }

            public bool IsSSA_DESCRNull()
            {
                return IsNull("SSA_DESCR");
            }
        }
    }

    /// <summary>The soil classifier tables that the classifier editors bind.</summary>
    public class CL_SOIL : DataSet
    {
        public CL_SOIL()
        {
            DataSetName = "CL_SOIL";
            // Built by the same NewTable, so the table has the columns and key it has in Soils,
            // but this dataset holds no other table and no relations. A DataTable can belong to
            // one DataSet at a time, hence a new one here.
            Tables.Add(Soils.NewTable("CL_SOIL_SUBKIND_ADJ"));
        }

        public Soils.CL_SOIL_SUBKIND_ADJDataTable CL_SOIL_SUBKIND_ADJ
        {
            get { return (Soils.CL_SOIL_SUBKIND_ADJDataTable)Tables["CL_SOIL_SUBKIND_ADJ"]; }
        }
    }
}
