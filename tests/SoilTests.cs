/*
 * Tests the soil classifier tables: loading them into the typed Soils dataset, exporting them to
 * XML and importing such a file back, comparing data versions, and editing kinds, groups, factors,
 * subkinds, adjacent subkinds and textures. Each test starts from Db.NewSoil, whose rows share one
 * id n, so assertions find the test's own rows by n. The data version is term
 * FODSoilClassifDataVer of classifier 300: export writes the next version into its file and import
 * raises it in the database. Import tests log into a dsDataLoadLog bound to a grid view through
 * Import.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DRARARO_Utils;
using NorroTix;
using Xunit;

public class SoilTests
{
    /// <summary>
    /// ExtractValue reads the val_nmb element of the term's XML data; the status is not filtered,
    /// so an archived term is still read.
    /// </summary>
    static int DataVersion()
    {
        return Convert.ToInt32(Db.Scalar("select ExtractValue(CLT_DATA, 'val_nmb') from Classif.CL_TERMIN where CL_ID = 300 and CLT_NAME = 'FODSoilClassifDataVer'"));
    }

    static FormularFODClassifImport Import(dsDataLoadLog log, GridView view)
    {
        // The log table must be the grid's data source and the view its main view, so that the
        // view's row count follows the log; the view's focus is checked later against that count.
        GridControl grid = new GridControl { DataSource = log.dtDataLoadLog };
        grid.MainView = view;
        return new FormularFODClassifImport { log = new Logging(log, grid, view) };
    }

    [Fact]
    public void FillSoilClassifiersLoadsEveryTable()
    {
        int n = Db.NewSoil();
        Soils soils = new Soils();
        DBHelper.FillSoilClassifiers(soils);
        // VERSION_TABLE is left out because its rows are keyed by parameter name, not by an id;
        // every other table's first column must hold n.
        foreach (DataTable table in soils.Tables.Cast<DataTable>().Where(t => t.TableName != "VERSION_TABLE"))
            Assert.Contains(table.Rows.Cast<DataRow>(), r => Convert.ToInt32(r[0]) == n);
        // The XML-special characters in the description must come back unchanged.
        Assert.Equal("<descr & more>", soils.CL_SOIL_SUBKIND.Rows.Find(n)["SS_DESCR"]);
        // Constraints must be switched back on after the fill.
        Assert.True(soils.EnforceConstraints);
    }

    [Fact]
    public void ExportWritesTheFileToTheChosenFolderAndRemembersIt()
    {
        int n = Db.NewSoil();
        string folder = Path.Combine(Path.GetTempPath(), "export" + n);
        Directory.CreateDirectory(folder);
        CommonUtils.setUserAppDataRegistryValue("FormularExportPath", folder);
        EventHandler accept = null;
        // ExportClassifiersToXML shows a modal dialog; this handler runs each time its message
        // loop goes idle, waits until a form with an accept button is open, and unhooks itself
        // before clicking so it fires only once.
        accept = (sender, e) =>
        {
            Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.AcceptButton != null);
            if (dialog == null) return;
            Application.Idle -= accept;
            dialog.AcceptButton.PerformClick();
        };
        Application.Idle += accept;

        string file = Utils.ExportClassifiersToXML();

        // DataVersion is read after the export, so the export leaves the stored version as it is
        // and writes one above it: stored 7 gives a file name with class_8_ and VER_NUM 8.
        Assert.Equal(folder, Path.GetDirectoryName(file));
        Assert.Equal(folder, CommonUtils.getUserAppDataRegistryValue("FormularExportPath"));
        Assert.Contains("class_" + (DataVersion() + 1) + "_", file);
        Soils soils = new Soils();
        // Reading the file back checks that names, binary images and date-times survive the round
        // trip.
        soils.ReadXml(file);
        Assert.Equal("Kind " + n, soils.CL_SOIL_KIND.Rows.Find(n)["SK_KIND"]);
        Assert.Equal(new byte[] { 1, 2, 3 }, soils.CL_TEXTURE.Rows.Find(n)["CLT_IMAGE"]);
        Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), soils.CL_GEO_INDEX.Rows.Find(n)["DATE_ARCH"]);
        Assert.Equal(DataVersion() + 1, soils.VERSION_TABLE.Rows.Find("FODSoilClassifDataVer")["VER_NUM"]);
    }

    [Fact]
    public void ImportRestoresTheExportedRowsAndRaisesTheDataVersion()
    {
        int n = Db.NewSoil(), m = Db.NewSoil();
        // A name with single quotes: the import must restore this row, found by name below, after
        // it is deleted.
        Db.Exec("update Classif.CL_SOIL_SUBKIND_ADJ set SSA_NAME = @p0 where SSA_ID = @p1", "Грунт 'насыпной' " + m, m);
        string file = Path.GetTempFileName();
        DBHelper.GetSoilClassifiersXML().Save(file);
        int version = DataVersion();
        // Four changes the import must undo: a renamed class, a deleted value range, an archived
        // adjacent subkind and a deleted one.
        Db.Exec("update Classif.CL_SOIL_CLASS set SC_NAME = 'changed' where SC_ID = @p0", n);
        Db.Exec("delete from Classif.CL_FACTOR_TYPE_VAL_RANGE where VR_ID = @p0", n);
        Db.Exec("update Classif.CL_SOIL_SUBKIND_ADJ set STATUS = 'H' where SSA_ID = @p0", n);
        Db.Exec("delete from Classif.CL_SOIL_SUBKIND_ADJ where SSA_ID = @p0", m);
        dsDataLoadLog log = new dsDataLoadLog();
        GridView view = new GridView();

        Assert.True(Utils.UpdateSoilClassifiers(file, Import(log, view)));

        Assert.Equal("Class " + n, Db.Scalar("select SC_NAME from Classif.CL_SOIL_CLASS where SC_ID = @p0", n));
        Assert.Equal(2m, Db.Scalar("select VR_MAX from Classif.CL_FACTOR_TYPE_VAL_RANGE where VR_ID = @p0", n));
        Assert.Equal("A", Db.Scalar("select STATUS from Classif.CL_SOIL_SUBKIND_ADJ where SSA_ID = @p0", n));
        // The deleted adjacent subkind is looked up by name rather than by id.
        Assert.Equal("A", Db.Scalar("select STATUS from Classif.CL_SOIL_SUBKIND_ADJ where SSA_NAME = @p0", "Грунт 'насыпной' " + m));
        Assert.Equal(version + 1, DataVersion());
        Assert.All(log.dtDataLoadLog, r => Assert.True(r.Complete));
        // Logging leaves the focus on the last log row, index Count - 1.
        Assert.Equal(log.dtDataLoadLog.Rows.Count - 1, view.FocusedRowHandle);
        // The same file loads again: an equal data version passes.
        Assert.Equal(0, Utils.CheckSoilClassifVersion(1, version + 1));
    }

    [Fact]
    public void ImportRefusesFilesOfAnotherTaskOrSchemaOrVersion()
    {
        string file = Path.GetTempFileName();
        dsDataLoadLog log = new dsDataLoadLog();
        File.WriteAllText(file, "<Other xmlns=\"urn:other\"/>");
        // A root element in another namespace is refused and logged as the first entry, numbered
        // 1.
        Assert.False(Utils.UpdateSoilClassifiers(file, Import(log, new GridView())));
        Assert.Contains("не соответствует задаче", log.dtDataLoadLog.FindByNMB(1).Name);

        // A non-numeric CLU_ID fails to load: null comes back and the importer records errors.
        File.WriteAllText(file, "<Soils xmlns=\"http://tempuri.org/Soils.xsd\"><CL_UNIT><CLU_ID>x</CLU_ID></CL_UNIT></Soils>");
        FormularFODClassifImport import = Import(log, new GridView());
        Assert.Null(import.LoadDataFromFOD(file));
        Assert.True(import.HasErrors);

        File.WriteAllText(file, "<Soils xmlns=\"http://tempuri.org/Soils.xsd\"><VERSION_TABLE><PARAM_NAME>FODSoilClassifStructVer</PARAM_NAME>"
            + "<VER_NUM>99</VER_NUM></VERSION_TABLE><VERSION_TABLE><PARAM_NAME>FODSoilClassifDataVer</PARAM_NAME><VER_NUM>99</VER_NUM></VERSION_TABLE></Soils>");
        // The same importer takes a valid file after a refused one, and holds only the last file's rows.
        Assert.NotNull(import.LoadDataFromFOD(file));
        Assert.Equal(2, import.LoadDataFromFOD(file).VERSION_TABLE.Rows.Count);
        int before = log.dtDataLoadLog.Rows.Count;
        // With both versions at 99 the update is refused with a message asking for a program
        // update, written as the entry after those already in the shared log.
        Assert.False(Utils.UpdateSoilClassifiers(file, Import(log, new GridView())));
        Assert.Contains("обновление программы", log.dtDataLoadLog.FindByNMB(before + 1).Name);
    }

    [Fact]
    public void CheckSoilClassifVersionComparesWithTheDatabase()
    {
        // Codes traced here: structure 1 with a data version equal to or above the stored one
        // gives 0; structure 2 gives 2; a lower data version, such as 6 against a stored 7, gives
        // 3; an archived version term gives 1.
        int data = DataVersion();
        Assert.Equal(0, Utils.CheckSoilClassifVersion(1, data));
        Assert.Equal(0, Utils.CheckSoilClassifVersion(1, data + 5));
        Assert.Equal(2, Utils.CheckSoilClassifVersion(2, data));
        Assert.Equal(3, Utils.CheckSoilClassifVersion(1, data - 1));
        // The archiving is undone in finally, so other tests still find the version term active.
        Db.Exec("update Classif.CL_TERMIN set STATUS = 'H' where CL_ID = 300 and CLT_NAME = 'FODSoilClassifDataVer'");
        try
        {
            Assert.Equal(1, Utils.CheckSoilClassifVersion(1, data));
        }
        finally
        {
            Db.Exec("update Classif.CL_TERMIN set STATUS = 'A' where CL_ID = 300 and CLT_NAME = 'FODSoilClassifDataVer'");
        }
    }

    [Fact]
    public void SoilClassesAndKinds()
    {
        int n = Db.NewSoil();
        Assert.Contains(DBHelper.GetSoilClasses().Rows.Cast<DataRow>(), r => (int)r["SC_ID"] == n);
        DataRow kind = DBHelper.GetAllSoilKinds().Select("SK_ID = " + n)[0];
        // The colour is expected as the three values 10, 20, 30 joined by semicolons.
        Assert.Equal("10;20;30", kind["SK_COLOR"]);
        // The name check ignores quotes, case, and repeated or outer spaces; passing the kind's
        // own id leaves it out, and a code other than G plus n finds nothing.
        Assert.True(DBHelper.ExistsSoilKindName(" \"kind  " + n + "\"", "G" + n, "", null, "", "", ""));
        Assert.False(DBHelper.ExistsSoilKindName("Kind " + n, "G" + n, "", null, "", "", n.ToString()));
        Assert.False(DBHelper.ExistsSoilKindName("Kind " + n, "other", "", null, "", "", ""));
        DataRow all = DBHelper.GetAllDataFromSoilClassifier().Select("SS_NAME = 'Subkind " + n + "'")[0];
        // The value range 1 to 2 of the kind's factor is shown with four decimals after the
        // factor's name.
        Assert.Equal("Factor " + n + ": 1.0000 - 2.0000", all["params"]);

        // Kind n from NewSoil must be refused, while a bare kind inserted here is deleted by
        // setting its status to H, not by removing it.
        Assert.False(DBHelper.Delete_Soil_Kind(n.ToString()));
        Db.Exec("insert into Classif.CL_SOIL_KIND (SK_ID, SC_ID, SK_KIND) values (@p0, @p1, 'empty')", n + 1000000, n);
        Assert.True(DBHelper.Delete_Soil_Kind((n + 1000000).ToString()));
        Assert.Equal("H", Db.Scalar("select STATUS from Classif.CL_SOIL_KIND where SK_ID = @p0", n + 1000000));
    }

    [Fact]
    public void SoilGroupsAndGroupTypes()
    {
        int n = Db.NewSoil();
        // An empty id creates a group type; passing its id renames it and returns the same id.
        string type = DBHelper.SaveSoilGroupType("", "Type " + n);
        Assert.Equal(type, DBHelper.SaveSoilGroupType(type, "Renamed " + n));
        Assert.Contains(DBHelper.GetSoilGroupTypes().Rows.Cast<DataRow>(), r => r["GT_ID"].ToString() == type && (string)r["GT_NAME"] == "Renamed " + n);

        string group = DBHelper.NewSoilGroup(n.ToString(), n.ToString());
        DBHelper.SaveSoilGroup(group, type);
        DataTable groups = DBHelper.GetSoilGroups(n.ToString());
        Assert.Equal(type, groups.Select("SG_ID = " + group)[0]["GT_ID"].ToString());

        // Group n from NewSoil is refused; the new group is deleted, leaving one group for n.
        Assert.False(DBHelper.DeleteSoilGroup(n.ToString()));
        Assert.True(DBHelper.DeleteSoilGroup(group));
        Assert.Single(DBHelper.GetSoilGroups(n.ToString()).Rows);
    }

    [Fact]
    public void GroupFactorsAndValueRanges()
    {
        int n = Db.NewSoil();
        string sg = n.ToString(), ft = n.ToString();
        // Group n has exactly factor type n, whose unit code is m; its scale is 2, and an unknown
        // factor type gives -1.
        Assert.Equal(n, (int)DBHelper.GetFactorTypes(sg).Rows[0]["FT_ID"]);
        Assert.Contains(DBHelper.GetFactorTypes().Tables[0].Rows.Cast<DataRow>(), r => (int)r["FT_ID"] == n && (string)r["CLU_CODE"] == "m");
        Assert.Equal(2, DBHelper.GetFtScale(n));
        Assert.Equal(-1, DBHelper.GetFtScale(-5));
        Assert.True(DBHelper.ExistsFactor_Type_Val_Range(ft, sg));

        DataRow range = DBHelper.GetFactorTypeVals(sg).Rows[0];
        // The minimum is given with a decimal comma and stored as 0.5; an empty maximum is stored
        // as NULL.
        DBHelper.UpdateFactorTypeValRange(range["VR_ID"].ToString(), "0,5", "");
        Assert.Equal(0.5m, Db.Scalar("select VR_MIN from Classif.CL_FACTOR_TYPE_VAL_RANGE where VR_ID = @p0", n));
        Assert.Equal(DBNull.Value, Db.Scalar("select VR_MAX from Classif.CL_FACTOR_TYPE_VAL_RANGE where VR_ID = @p0", n));

        // The first delete succeeds and the second gives false; the factor and its ranges then
        // vanish from both lists.
        Assert.True(DBHelper.DeleteSoilGroupFactor(ft, sg));
        Assert.False(DBHelper.DeleteSoilGroupFactor(ft, sg));
        Assert.Empty(DBHelper.GetFactorTypes(sg).Rows);
        Assert.Empty(DBHelper.GetFactorTypeVals(sg).Rows);

        // The archived pair is made active again, with its value range.
        DBHelper.NewSoilGroupFactor(sg, ft);
        Assert.Single(DBHelper.GetFactorTypes(sg).Rows);
        Assert.Single(DBHelper.GetFactorTypeVals(sg).Rows);

        int other = Db.NewSoil();
        // Replaces factor type n of the group with the other soil's factor type.
        DBHelper.SaveSoilGroupFactor(sg, ft, other.ToString());
        Assert.Equal(other, (int)DBHelper.GetFactorTypes(sg).Rows[0]["FT_ID"]);
    }

    [Fact]
    public void SoilSubkinds()
    {
        int n = Db.NewSoil();
        DataRow subkind = DBHelper.GetSoilSubkinds(n.ToString()).Rows[0];
        Assert.Equal("1;2;3", subkind["SS_COLOR"]);
        Assert.Equal(true, subkind["SS_ENABLE"]);

        // Id "0" creates a subkind; the flag string is accepted whether written False or true.
        string id = DBHelper.SaveSoilSubkind("0", "New " + n, "", "", n.ToString(), "", "", "", "False", null);
        // Returns "0" and leaves one value range for the new subkind.
        Assert.Equal("0", DBHelper.NewSoilSubkindValRanges(id, n.ToString()));
        Assert.Single(DBHelper.GetFactorTypeVals(id).Rows);
        Assert.Equal(id, DBHelper.SaveSoilSubkind(id, "Renamed " + n, n.ToString(), "", n.ToString(), "4", "5", "6", "true", "d"));
        DataRow saved = DBHelper.GetSoilSubkinds(n.ToString()).Select("SS_ID = " + id)[0];
        Assert.Equal("4;5;6", saved["SS_COLOR"]);
        Assert.Equal("Renamed " + n, saved["SS_NAME"]);

        // Deleting is refused while the subkind has active value ranges and allowed once they are
        // archived.
        Assert.False(DBHelper.DeleteSoilSubkind(id));
        Db.Exec("update Classif.CL_FACTOR_TYPE_VAL_RANGE set STATUS = 'H' where SS_ID = @p0", id);
        Assert.True(DBHelper.DeleteSoilSubkind(id));
        Assert.Single(DBHelper.GetSoilSubkinds(n.ToString()).Rows);
    }

    [Fact]
    public void AdjacentSubkinds()
    {
        int n = Db.NewSoil(), m = Db.NewSoil();
        // LoadSoilSubkindADJ fills the table that GetSoilSubkindADJ returns and SaveSoilSubkindADJ
        // writes back, so the edit must come between the two calls.
        DBHelper.LoadSoilSubkindADJ();
        DataRow adj = DBHelper.GetSoilSubkindADJ().Rows.Find(n);
        adj["SSA_DESCR"] = "edited";
        DBHelper.SaveSoilSubkindADJ();
        Assert.Equal("edited", Db.Scalar("select SSA_DESCR from Classif.CL_SOIL_SUBKIND_ADJ where SSA_ID = @p0", n));

        // Names match ignoring case and outer spaces; the row's own id leaves it out.
        Assert.True(DBHelper.ExistsSubkindAdj(0, " adj " + n + " "));
        Assert.False(DBHelper.ExistsSubkindAdj(n, "Adj " + n));
        // Renaming needs two different rows; once n is renamed into m it is archived, and m can no
        // longer be renamed into it.
        Assert.True(DBHelper.CheckBeforeRenameAdj(n.ToString(), m.ToString()));
        Assert.False(DBHelper.CheckBeforeRenameAdj(n.ToString(), n.ToString()));
        DBHelper.RenameAdj(n.ToString(), m.ToString(), true);
        Assert.Equal("H", Db.Scalar("select STATUS from Classif.CL_SOIL_SUBKIND_ADJ where SSA_ID = @p0", n));
        Assert.False(DBHelper.CheckBeforeRenameAdj(m.ToString(), n.ToString()));
    }

    [Fact]
    public void TexturesAndPatterns()
    {
        int n = Db.NewSoil(), m = Db.NewSoil();
        // A main texture is listed for all types and for main, but not for adjacent.
        Assert.Contains(DBHelper.GetTextures(Const.CL_TEXTURE_CLT_TYPE_ALL).Rows.Cast<DataRow>(), r => (int)r["CLT_ID"] == n);
        Assert.Contains(DBHelper.GetTextures(Const.CL_TEXTURE_CLT_TYPE_MAIN).Rows.Cast<DataRow>(), r => (int)r["CLT_ID"] == n);
        Assert.DoesNotContain(DBHelper.GetTextures(Const.CL_TEXTURE_CLT_TYPE_ADJ).Rows.Cast<DataRow>(), r => (int)r["CLT_ID"] == n);
        // Quotes, case and doubled spaces are ignored; the texture's own id leaves it out.
        Assert.True(DBHelper.ExistsTextureName("'texture  " + n + "'", ""));
        Assert.False(DBHelper.ExistsTextureName("Texture " + n, n.ToString()));

        // The list is split on commas, with entries trimmed and blank ones dropped; the order read
        // back is not fixed, hence the sort. An empty list removes every pattern.
        DBHelper.UpdateTexturePatterns(n, " P" + m + ", ,P" + n);
        Assert.Equal(new[] { "P" + n, "P" + m }, Utils.GetTexturePatterns(n).Split(',').OrderBy(p => p));
        Assert.Equal(2, DBHelper.GetTexturePatterns(n).Rows.Count);
        DBHelper.UpdateTexturePatterns(n, "");
        Assert.Equal("", Utils.GetTexturePatterns(n));

        Assert.True(DBHelper.DeleteTexture(n));
        Assert.DoesNotContain(DBHelper.GetTextures(Const.CL_TEXTURE_CLT_TYPE_ALL).Rows.Cast<DataRow>(), r => (int)r["CLT_ID"] == n);
    }
}
