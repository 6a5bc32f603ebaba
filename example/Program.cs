/*
 * Upserts classifier type 500 with a two-column structure and adds two terms to it through Utils.
 * It then saves a soil group type through DBHelper and prints both lists as they read back.
 * DBEngine.connectionString is set before any of these calls.
 */
using System;
using System.Data;
using DRARARO_Utils;
using NorroTix;

/// <summary>Saves two terms of a classifier and a soil group type through the library, and prints them back.</summary>
static class Program
{
    const int ClassifierId = 500;
    const string Structure = "<col code=\"name\" name=\"Наименование\" main=\"1\" displ=\"1\" maxlen=\"200\"/>"
        + "<col code=\"depth\" name=\"Глубина, м\" type=\"number\" main=\"0\" displ=\"1\" mantnum=\"1\"/>";

    static void Main()
    {
        // The NORROTIX_CONNECTION environment variable is used when it is set; otherwise the ??
        // falls back to a server on the local machine.
        DBEngine.connectionString = Environment.GetEnvironmentVariable("NORROTIX_CONNECTION")
            ?? "Server=127.0.0.1;Database=dbo;User ID=norrotix;Password=norrotix";
        // "on duplicate key update" makes a rerun overwrite CL_STRUCT of the existing row 500
        // instead of failing on the key. The col codes in Structure, name and depth, are the
        // column names the loop below writes into each row.
        DBEngine.ExecCommand(CommandType.Text, "insert into Classif.CL_TYPE (CL_ID, CL_NAME, CL_STRUCT) values (@CL_ID, @CL_NAME, @CL_STRUCT) "
            + "on duplicate key update CL_STRUCT = @CL_STRUCT",
            new[] { "CL_ID", "CL_NAME", "CL_STRUCT" }, new object[] { ClassifierId, "Грунты", Structure });

        DataTable terms = Utils.GetTermins(ClassifierId);
        string[] names = { "Песок", "Глина" };
        decimal[] depths = { 1.5m, 3m };
        // The two arrays are paired by index: names[0] goes with 1.5 and names[1] with 3.
        for (int i = 0; i < names.Length; i++)
        {
            DataRow row = terms.NewRow();
            row["name"] = names[i];
            row["depth"] = depths[i];
            terms.Rows.Add(row);
            // The row is made by terms and added to it before SetTermin gets it; SetTermin takes
            // the classifier id as a string, here "500".
            Utils.SetTermin(ClassifierId.ToString(), row);
        }
        // The list is read again rather than taken from terms, so what prints, CLT_ID included, is
        // what GetTermins returns after the two saves.
        foreach (DataRow row in Utils.GetTermins(ClassifierId).Rows)
            Console.WriteLine("Term {0}: {1}, {2}", row["CLT_ID"], row["name"], row["depth"]);

        DBHelper.SaveSoilGroupType("", "Пески аллювиальные");
        foreach (DataRow row in DBHelper.GetSoilGroupTypes().Rows)
            Console.WriteLine("Soil group type {0}: {1}", row["GT_ID"], row["GT_NAME"]);
    }
}
