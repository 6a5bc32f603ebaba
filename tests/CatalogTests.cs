/*
 * Runs DBHelper's and Utils' catalogue operations against the live test database: geo indexes,
 * geodetic networks, conventional signs and their colours, sand and soil values, and coordinate
 * systems. Each test creates its own rows, saves them, reads them back, changes and deletes them,
 * using Db.NewId to keep its keys and names apart from other tests' rows. A boolean argument tells
 * a new row from an update, but its meaning differs: true means a new row for SaveCoordSys,
 * SaveUslowColor and the sand and soil saves, and an update for SaveNetWork and SaveUslov.
 */
using System;
using System.Data;
using System.Linq;
using NorroTix;
using Xunit;

public class CatalogTests
{
    /// <summary>
    /// Adds a flat coordinate-system type with two coordinates on every call, then saves a new
    /// system under the first type row returned and finds its id by name. The name must be unique,
    /// as only the first match is taken, and must not hold a single quote, since it is put between
    /// quotes in the Select filter.
    /// </summary>
    static int CoordSys(string name)
    {
        Db.Exec("insert into Classif.CL_COORDSYS_TYPE (NAME, COORD_NMB) values (@p0, 2)", "Плоская");
        DataRow row = DBHelper.GetCoordSys().NewRow();
        row["CS_TYPE_ID"] = DBHelper.GetCoordSysType().Rows[0]["ID"];
        row["CS_NAME"] = name;
        row["IS_ACTUAL"] = true;
        Assert.True(DBHelper.SaveCoordSys(row, true));
        return (int)DBHelper.GetCoordSys().Select("CS_NAME = '" + name + "'")[0]["ID"];
    }

    [Fact]
    public void GeoIndexes()
    {
        // An empty id makes SaveGeoIndex insert and return the new id; the colour parts 1, 2, 3
        // come back joined as "1;2;3", and saving again with empty parts gives DBNull.
        string id = DBHelper.SaveGeoIndex("", "Индекс", "C", "U", "note", "1", "2", "3", "", "5");
        Assert.Equal("1;2;3", DBHelper.GetGeoIndexes().Select("GI_ID = " + id)[0]["GI_COLOR"]);
        Assert.Equal(id, DBHelper.SaveGeoIndex(id, "Другой", "C", "U", "note", "", "", "", "", ""));
        DataRow saved = DBHelper.GetGeoIndexes().Select("GI_ID = " + id)[0];
        Assert.Equal("Другой", saved["GI_NAME"]);
        Assert.Equal(DBNull.Value, saved["GI_COLOR"]);
        Assert.True(DBHelper.DeleteGeoIndex(id));
        Assert.Empty(DBHelper.GetGeoIndexes().Select("GI_ID = " + id));
    }

    [Fact]
    public void GeodeticNetworks()
    {
        int coordSys = CoordSys("Сеть " + Db.NewId());
        // The new coordinate system must already be offered as a choice for networks.
        Assert.Contains(DBHelper.GetCoordsNetWork().Rows.Cast<DataRow>(), r => (int)r["ID"] == coordSys);
        DataRow row = DBHelper.GetNetWork().NewRow();
        row["CL_CS_ID"] = coordSys;
        row["GN_NAME"] = "Сеть";
        row["GN_ERROR_XY"] = 0.5;
        // With false the row is inserted and its new id comes back as a string;
        // GetNetworkIdForInsert must then give that id plus one.
        string id = DBHelper.SaveNetWork(row, false);
        Assert.Equal(int.Parse(id) + 1, Utils.GetNetworkIdForInsert());
        DataRow saved = DBHelper.GetNetWork().Select("ID = " + id)[0];
        Assert.Equal(0.5, saved["GN_ERROR_XY"]);
        saved["GN_NAME"] = "Другая";
        Assert.Equal(id, DBHelper.SaveNetWork(saved, true));
        Assert.Equal("Другая", DBHelper.GetNetWork().Select("ID = " + id)[0]["GN_NAME"]);
        // An empty id gives false.
        Assert.False(DBHelper.DeleteNetWork(""));
        Assert.True(DBHelper.DeleteNetWork(id));
        Assert.Empty(DBHelper.GetNetWork().Select("ID = " + id));
    }

    [Fact]
    public void ConventionalSignsAndColours()
    {
        int n = Db.NewId();
        DataRow mark = DBHelper.GetUslov().NewRow();
        mark["CENTER_TYPE"] = 1;
        mark["MARK_TYPE"] = n;
        mark["STATUS"] = "A";
        mark["CL_USL_NAME"] = "Знак";
        // Saving a new sign with an empty id gives back an empty string; with id n it gives back
        // n.
        Assert.Equal("", DBHelper.SaveUslov("", mark, false));
        Assert.Equal(n.ToString(), DBHelper.SaveUslov(n.ToString(), mark, false));
        // True while a sign with these values exists; passing the sign's own id as the third
        // argument leaves it out, so the answer turns false.
        Assert.True(DBHelper.CheckUslovRowValues(n, 1));
        Assert.False(DBHelper.CheckUslovRowValues(n, 1, n));
        mark["NAME"] = "изменён";
        DBHelper.SaveUslov(n.ToString(), mark, true);
        Assert.Equal("изменён", DBHelper.GetUslov().Select("CL_USL_ID = " + n)[0]["NAME"]);
        Assert.True(DBHelper.DeleteUslov(n.ToString()));
        Assert.False(DBHelper.CheckUslovRowValues(n, 1));
        // A new sign below the highest id gets back its own id.
        Assert.Equal((n - 1).ToString(), DBHelper.SaveUslov((n - 1).ToString(), mark, false));

        DataRow colour = DBHelper.GetUslovColor().NewRow();
        colour["CLT_CLASS_RANK"] = n;
        colour["CLT_NETWORK_TYPE"] = 2;
        Assert.True(DBHelper.SaveUslowColor(colour, 255, true));
        DataRow saved = DBHelper.GetUslovColor().Select("CLT_CLASS_RANK = " + n)[0];
        Assert.Equal(255, saved["COLOR"]);
        // As with signs, null leaves no row out, while the saved row's own id excludes it.
        Assert.True(DBHelper.CheckUslovColorRowValues(n, 2, null));
        Assert.False(DBHelper.CheckUslovColorRowValues(n, 2, saved["ID"]));
        Assert.True(DBHelper.SaveUslowColor(saved, 128, false));
        Assert.Equal(128, DBHelper.GetUslovColor().Select("ID = " + saved["ID"])[0]["COLOR"]);
        Assert.True(DBHelper.DeleteUslovColor(saved["ID"].ToString()));
    }

    [Fact]
    public void SandAndNonLithifiedSoilValues()
    {
        // Each of the three tables is saved as new with true, read back by its fixed name to get
        // the generated key, changed and saved with false, then deleted; a second delete of the
        // same key must give false.
        DataRow sand = DBHelper.GetSandValues().NewRow();
        sand["SANDS"] = "Пески";
        sand["VAL_045"] = 1.5m;
        Assert.True(DBHelper.Save_Sand_Values(sand, true));
        sand = DBHelper.GetSandValues().Select("SANDS = 'Пески'")[0];
        sand["VAL_075"] = 2m;
        Assert.True(DBHelper.Save_Sand_Values(sand, false));
        Assert.Equal(2m, DBHelper.GetSandValues().Select("SV_ID = " + sand["SV_ID"])[0]["VAL_075"]);
        Assert.True(DBHelper.Delete_Sand_Values(sand["SV_ID"].ToString()));
        Assert.False(DBHelper.Delete_Sand_Values(sand["SV_ID"].ToString()));

        DataRow soil = DBHelper.GetNelSoilValues().NewRow();
        soil["SOIL_NAME"] = "Суглинок";
        Assert.True(DBHelper.Save_Nel_Soil_Values(soil, true));
        soil = DBHelper.GetNelSoilValues().Select("SOIL_NAME = 'Суглинок'")[0];
        soil["VAL_105"] = 3m;
        Assert.True(DBHelper.Save_Nel_Soil_Values(soil, false));
        Assert.Equal(3m, DBHelper.GetNelSoilValues().Select("NSV_ID = " + soil["NSV_ID"])[0]["VAL_105"]);
        Assert.True(DBHelper.Delete_Nel_Soil_Values(soil["NSV_ID"].ToString()));
        Assert.False(DBHelper.Delete_Nel_Soil_Values(soil["NSV_ID"].ToString()));

        DataRow defaults = DBHelper.GetNelSoilDefValues().NewRow();
        defaults["SOIL_NAME"] = "Супесь";
        Assert.True(DBHelper.Save_Nel_Soil_Def_Values(defaults, true));
        defaults = DBHelper.GetNelSoilDefValues().Select("SOIL_NAME = 'Супесь'")[0];
        defaults["VAL_16"] = 4m;
        Assert.True(DBHelper.Save_Nel_Soil_Def_Values(defaults, false));
        Assert.Equal(4m, DBHelper.GetNelSoilDefValues().Select("NSV_DEF_ID = " + defaults["NSV_DEF_ID"])[0]["VAL_16"]);
        Assert.True(DBHelper.Delete_Nel_Soil_Def_Values(defaults["NSV_DEF_ID"].ToString()));
        Assert.False(DBHelper.Delete_Nel_Soil_Def_Values(defaults["NSV_DEF_ID"].ToString()));
    }

    [Fact]
    public void CoordinateSystems()
    {
        int id = CoordSys("МСК-1964 зона " + Db.NewId());
        Assert.Equal(id, Utils.GetCoordSysMSK64Id());
        Assert.Contains(Utils.GetSysTypeForCoordSys().Rows.Cast<DataRow>(), r => (int)r["ID"] == id);
        DataRow row = DBHelper.GetCoordSys().Select("ID = " + id)[0];
        row["CS_NOTE"] = "заметка";
        // Clearing IS_ACTUAL must drop the system from the choices GetSysTypeForCoordSys gives.
        row["IS_ACTUAL"] = false;
        Assert.True(DBHelper.SaveCoordSys(row, false));
        Assert.DoesNotContain(Utils.GetSysTypeForCoordSys().Rows.Cast<DataRow>(), r => (int)r["ID"] == id);

        // Only units 5 and 12 are expected back; their order is not fixed, hence the sort.
        Db.Exec("insert into Classif.CL_UNIT (CLU_ID, CLU_CODE, CLU_NOTE) values (5, 'м', 'метры'), (12, 'км', 'километры')");
        Assert.Equal(new[] { 5, 12 }, Utils.GetUnitsForCoordSys().Rows.Cast<DataRow>().Select(r => (int)r["CLU_ID"]).OrderBy(i => i));
        // GetAltSysBaltId must find this term of classifier 17 by its name.
        int baltic = Db.Term(17, "Балтийская 1977", "");
        Assert.Equal(baltic, Utils.GetAltSysBaltId());

        int network = Db.NewId();
        // A network that refers to the system blocks its deletion; once the network is gone the
        // delete succeeds and the row disappears.
        Db.Exec("insert into Main.GBASE_NETWORK (ID, CL_CS_ID) values (@p0, @p1)", network, id);
        Assert.False(DBHelper.DeleteCoordSys(id.ToString()));
        Db.Exec("delete from Main.GBASE_NETWORK where ID = @p0", network);
        Assert.True(DBHelper.DeleteCoordSys(id.ToString()));
        Assert.Empty(DBHelper.GetCoordSys().Select("ID = " + id));
    }
}
