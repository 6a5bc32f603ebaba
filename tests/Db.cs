/*
 * Gives the tests their database connection, parameterized SQL helpers and builders for test data.
 * The static constructor points DBEngine at the connection string from NORROTIX_CONNECTION, or a
 * local server when it is unset, before any helper runs. Query, Scalar and Exec name their
 * arguments p0, p1 and so on, to match @p0, @p1 in the SQL. NewId hands out the ids that
 * Classifier and NewSoil use as keys.
 */
using System;
using System.Data;
using System.Linq;
using DRARARO_Utils;
using NorroTix;
using NorroTix.SoilsTableAdapters;

/// <summary>The tests' connection (setting NORROTIX_CONNECTION) and the data they set up.</summary>
static class Db
{
    public const string Struct = "<col code=\"name\" name=\"Наименование\" main=\"1\" displ=\"1\" maxlen=\"200\"/>"
        + "<col code=\"num\" name=\"Число\" type=\"number\" main=\"0\" displ=\"0\" mantnum=\"2\"/>";

    /// <summary>
    /// Starts from the current time in whole seconds, modulo 100000, times 100: a seconds count
    /// ending in 34567 gives 3456700, so NewId returns 3456800, then 3456900. The largest start,
    /// 9999900, fits an int.
    /// </summary>
    static int last = (int)(DateTime.Now.Ticks / 10000000 % 100000) * 100;

    static Db()
    {
        DBEngine.connectionString = Environment.GetEnvironmentVariable("NORROTIX_CONNECTION")
            ?? "Server=127.0.0.1;Database=dbo;User ID=norrotix;Password=norrotix";
    }

    /// <summary>A new id, with room below the next for the rows the database numbers itself.</summary>
    public static int NewId()
    {
        return last += 100;
    }

    public static DataTable Query(string sql, params object[] values)
    {
        return DBEngine.GetDataTable(CommandType.Text, sql, values.Select((v, i) => "p" + i).ToArray(), values);
    }

    public static object Scalar(string sql, params object[] values)
    {
        // Takes the first column of the first row; a query with no rows throws.
        return Query(sql, values).Rows[0][0];
    }

    public static void Exec(string sql, params object[] values)
    {
        DBEngine.ExecCommand(CommandType.Text, sql, values.Select((v, i) => "p" + i).ToArray(), values);
        // ExecCommand keeps its failure in LastException, so Exec throws it to make the test fail
        // at the statement that went wrong.
        if (DBEngine.LastException != null)
            throw DBEngine.LastException;
    }

    /// <summary>A new classifier; the id is given when the code reads a fixed one.</summary>
    public static int Classifier(string structure = Struct, int id = 0)
    {
        id = id == 0 ? NewId() : id;
        // The upsert lets a fixed id such as 1 be set again by several tests, replacing only its
        // structure.
        Exec("insert into Classif.CL_TYPE (CL_ID, CL_NAME, CL_STRUCT) values (@p0, @p1, @p2) on duplicate key update CL_STRUCT = @p2",
            id, "Classifier " + id, structure);
        return id;
    }

    public static int Term(int clId, string name, string data)
    {
        // An empty id makes SaveTermin create the term; the id string it returns is converted to
        // int.
        return Convert.ToInt32(DBHelper.SaveTermin(clId.ToString(), "", name, data));
    }

    /// <summary>A setting: an active term of classifier 7 with its Unid.</summary>
    public static void Setting(string unid, string value)
    {
        Term(7, unid, "<Unid>" + unid + "</Unid>" + value);
    }

    /// <summary>A row in every soil table, all with the returned id, written through the table adapters.</summary>
    public static int NewSoil()
    {
        int n = NewId();
        Soils ds = new Soils();
        // Every row uses n both as its own key and as the key of the rows it refers to, so one
        // number finds the whole set.
        ds.CL_UNIT.Rows.Add(n, "m", "метр");
        ds.CL_FACTOR_TYPE.Rows.Add(n, "Factor " + n, "F", null, 0m, 10m, 0.5m, 1, 2, n);
        ds.CL_FACTOR_TYPE_VALUE.Rows.Add(n, n, "value");
        ds.CL_SOIL_CLASS.Rows.Add(n, "Class " + n, "A");
        ds.CL_TEXTURE.Rows.Add(n, "Texture " + n, Const.CL_TEXTURE_CLT_TYPE_MAIN, new byte[] { 1, 2, 3 }, 10, 20, 30, "A");
        ds.CL_PATTERN.Rows.Add(n, "P" + n);
        ds.CL_TEXTURE_PATTERN.Rows.Add(n, n);
        ds.CL_SOIL_KIND.Rows.Add(n, n, "G" + n, null, null, null, null, "Kind " + n, n, "A");
        ds.CL_SOIL_GROUP_TYPE.Rows.Add(n, "Group type " + n, "A");
        ds.CL_SOIL_GROUP.Rows.Add(n, n, n, "A");
        ds.CL_SOIL_GROUP_FACTOR.Rows.Add(n, n, "A");
        ds.CL_SOIL_SUBKIND.Rows.Add(n, n, "Subkind " + n, n, n, 1, 2, 3, true, "<descr & more>", "A");
        ds.CL_FACTOR_TYPE_VAL_RANGE.Rows.Add(n, n, n, 1m, 2m, "A");
        ds.CL_GEO_INDEX.Rows.Add(n, "Index " + n, null, "C", "U", null, 1, 2, 3, 1, "A", new DateTime(2020, 1, 2, 3, 4, 5));
        ds.CL_SOIL_SUBKIND_ADJ.Rows.Add(n, "Adj " + n, null, "A");
        TableAdapterManager manager = new TableAdapterManager();
        // Gives each public property of the manager a new instance of its declared type, so
        // UpdateAll has table adapters to write with.
        foreach (var property in typeof(TableAdapterManager).GetProperties())
            property.SetValue(manager, Activator.CreateInstance(property.PropertyType));
        manager.UpdateAll(ds);
        new CL_SOIL_SUBKIND_ADJTableAdapter().Update(ds.CL_SOIL_SUBKIND_ADJ);
        return n;
    }
}
