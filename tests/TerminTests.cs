/*
 * Tests classifiers and their terms: structures, typed term tables, saving rows as XML, archiving
 * and renaming, lookups by name, grid editors built from a structure, organizations, settings and
 * helpers that read fixed classifiers. A classifier's structure is a list of column elements whose
 * code attributes become the XML element names in each term's CLT_DATA and the columns of the
 * tables Utils builds. Archiving sets STATUS to H and fills DATE_ARCH while the term stays
 * readable, and several readers take a flag to include archived terms.
 */
using System;
using System.Data;
using System.Linq;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using NorroTix;
using Xunit;

public class TerminTests
{
    /// <summary>
    /// Classifier of owner types, which the type column of OrgStruct refers to as class|8.
    /// </summary>
    const int OwnerTypes = 8;
    const string OrgStruct = "<col code=\"name\" name=\"Наименование\" main=\"1\" displ=\"1\"/>"
        + "<col code=\"type\" name=\"Тип\" type=\"class|8\" main=\"0\" displ=\"1\"/>";

    [Fact]
    public void ClassifierDefinitions()
    {
        int cl = Db.Classifier();
        Assert.Contains(DBHelper.GetClassifiers().Tables[0].Rows.Cast<DataRow>(), r => (int)r["CL_ID"] == cl);
        Assert.Equal(Db.Struct, DBHelper.GetClassifiers(cl.ToString()).Tables[0].Rows[0]["CL_STRUCT"]);
        Assert.Equal(Db.Struct, DBHelper.GetStructFromClType(cl.ToString()));
        Assert.Null(DBHelper.GetStructFromClType("-1"));
        // Classifier 1 holds organizations; its structure is set here under that fixed id.
        Db.Classifier(OrgStruct, 1);
        Assert.Equal(OrgStruct, DBHelper.GetOrgStructFromClType());
        // The template lists each column code as an empty element in structure order; with true it
        // holds the format placeholders {0}, {1} in that order.
        Assert.Equal("<name></name><num></num>", Utils.GetTerminXmlSchema(cl));
        Assert.Equal("<name>{0}</name><num>{1}</num>", Utils.GetTerminXmlSchema(cl, true));
    }

    [Fact]
    public void TermsAsTypedTables()
    {
        int cl = Db.Classifier();
        int a = Db.Term(cl, "Alpha", "<name>Alpha</name><num>1.5</num>");
        int b = Db.Term(cl, "Beta", "<name>Beta</name>");
        // Beta is archived, so it shows only in readers that include archived terms.
        DBHelper.DeleteTermin(b.ToString());

        DataTable active = Utils.GetTermins(cl);
        // The table has CLT_ID and one column per code, and num holds a decimal because its type
        // is number.
        Assert.Equal(new[] { "CLT_ID", "name", "num" }, active.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        Assert.Equal(1.5m, Assert.Single(active.Rows.Cast<DataRow>())["num"]);
        Assert.Equal(a, Utils.GetTermins(cl.ToString()).Rows[0]["CLT_ID"]);
        DataTable all = Utils.GetTermins(cl, true);
        Assert.Equal(2, all.Rows.Count);
        Assert.NotEqual(DBNull.Value, all.Select("CLT_ID = " + b)[0]["DATE_ARCH"]);
        Assert.Equal("H", Utils.GetTermins(cl, true, "CLT_NAME = 'Beta'").Rows[0]["STATUS"]);
        Assert.Empty(Utils.GetTermins(cl, "CLT_NAME = 'Beta'").Rows);
        Assert.Single(Utils.GetTermins(cl, false, DBHelper.GetTerminsForClassifier(cl.ToString(), null, false)).Rows);
        Assert.Single(Utils.GetTermins(Db.Struct, cl.ToString()).Rows);
        Assert.Equal(2, Utils.GetTermins(Db.Struct, cl.ToString(), true, false, null).Columns.Count);

        Assert.Equal("Alpha", Utils.GetTerminDetails(cl, a)["name"]);
        Assert.Equal("A", DBHelper.GetTermin(a.ToString())["STATUS"]);
        Assert.Null(DBHelper.GetTermin("-1"));
        Assert.Equal(2, DBHelper.GetTerminsForClassifier(cl.ToString(), null, true).Rows.Count);
        Assert.Single(DBHelper.GetAllTermins(cl.ToString()).Rows);
        // All active terms except a: none, as a is the only active one.
        Assert.Empty(DBHelper.GetAllTerminsExceptOld(cl.ToString(), a.ToString()).Rows);
    }

    [Fact]
    public void SetTerminSavesTheRowAsXml()
    {
        int cl = Db.Classifier();
        DataTable table = Utils.GetTermins(cl);
        DataRow row = table.NewRow();
        // The characters < and & must be escaped in CLT_DATA, while CLT_NAME keeps the raw text of
        // the main column.
        row["name"] = "Gamma < 10 & more";
        row["num"] = 2.25m;
        table.Rows.Add(row);
        string id = Utils.SetTermin(cl.ToString(), row);
        Assert.Equal("<name>Gamma &lt; 10 &amp; more</name><num>2.25</num>", DBHelper.GetTermin(id)["CLT_DATA"]);
        Assert.Equal("Gamma < 10 & more", DBHelper.GetTermin(id)["CLT_NAME"]);

        table = Utils.GetTermins(cl);
        Assert.Equal("Gamma < 10 & more", table.Rows[0]["name"]);
        table.Rows[0]["name"] = "Delta";
        table.Rows[0]["num"] = DBNull.Value;
        // A DataRowView is accepted as well; since the row holds its CLT_ID the term is updated,
        // and a null number is written as an empty element.
        Assert.Equal(id, Utils.SetTermin(cl.ToString(), table.DefaultView[0]));
        Assert.Equal("<name>Delta</name><num />", DBHelper.GetTermin(id)["CLT_DATA"]);
    }

    [Fact]
    public void SaveTerminRejectsAnEmptyTermAndCutsLongNames()
    {
        // Cleared first so the assertion cannot pass on an older message. An empty name gives an
        // empty id and an error naming the field; a name of 250 characters is cut to 200.
        DBHelper.LastErrorMessage = null;
        Assert.Equal("", DBHelper.SaveTermin("1", "", "", ""));
        Assert.Contains("Наименование", DBHelper.LastErrorMessage);
        string id = DBHelper.SaveTermin(Db.Classifier().ToString(), "0", new string('x', 250), "");
        Assert.Equal(200, DBHelper.GetTermin(id)["CLT_NAME"].ToString().Length);
    }

    [Fact]
    public void DeleteAndRenameTermin()
    {
        int target = Db.Classifier();
        // The user classifier's ref column points at target, so renaming old into replacement must
        // rewrite the reference in the user term's data, archive old and drop the import record
        // kept for old.
        int old = Db.Term(target, "Old", "<name>Old</name>"), replacement = Db.Term(target, "New", "<name>New</name>");
        int user = Db.Classifier("<col code=\"name\" name=\"N\" main=\"1\" displ=\"1\"/><col code=\"ref\" name=\"R\" type=\"class|"
            + target + "\" main=\"0\" displ=\"1\"/>");
        int used = Db.Term(user, "User", "<name>User</name><ref>" + old + "</ref>");
        Utils.InsertGeoClassifImportInfo(target, old, 1, 1, "data", "ok");

        DBHelper.RenameTermin(old.ToString(), replacement.ToString(), true);
        Assert.Equal("<name>User</name><ref>" + replacement + "</ref>", DBHelper.GetTermin(used.ToString())["CLT_DATA"]);
        Assert.Equal("H", DBHelper.GetTermin(old.ToString())["STATUS"]);
        Assert.Empty(Utils.GetTerminInitialCode(target).Rows);

        // With false the term renamed away from stays active.
        DBHelper.RenameTermin(replacement.ToString(), old.ToString(), false);
        Assert.Equal("A", DBHelper.GetTermin(replacement.ToString())["STATUS"]);
        DBHelper.DeleteTermin(replacement.ToString());
        Assert.Equal("H", DBHelper.GetTermin(replacement.ToString())["STATUS"]);
    }

    [Fact]
    public void FindTermsByName()
    {
        int cl = Db.Classifier();
        int a = Db.Term(cl, "Сухой  Грунт", "<name>Сухой  Грунт</name><type_center>7</type_center>");
        // Name checks ignore quotes, case and repeated spaces, and the term's own id leaves it
        // out; GetTerminIdByName also ignores outer spaces and gives 0 when nothing matches.
        Assert.True(DBHelper.ExistsTerminName(cl.ToString(), "\"сухой грунт\"", ""));
        Assert.False(DBHelper.ExistsTerminName(cl.ToString(), "сухой грунт", a.ToString()));
        Assert.Equal(a, DBHelper.GetTerminIdByName(cl.ToString(), " сухой  грунт "));
        Assert.Equal(0, DBHelper.GetTerminIdByName(cl.ToString(), "нет"));
        // GetTerminByName needs the exact text, so one space instead of two gives -1; the
        // IgnoreCase variant still needs the spaces to match.
        Assert.Equal(a, Utils.GetTerminByName(cl, "Сухой  Грунт"));
        Assert.Equal(-1, Utils.GetTerminByName(cl, "Сухой Грунт"));
        Assert.Equal(a, Utils.GetTerminByNameIgnoreCase(cl, "СУХОЙ  ГРУНТ"));
        // The type_center element must match too: 7 finds the term, 8 gives -1.
        Assert.Equal(a, Utils.GetTypeCenterOrSignByNameAndNetType(cl, "Сухой  Грунт", 7));
        Assert.Equal(-1, Utils.GetTypeCenterOrSignByNameAndNetType(cl, "Сухой  Грунт", 8));
        Assert.Equal("Сухой  Грунт", Utils.GetOrgNameById(a));
        Assert.Equal("", Utils.GetOrgNameById(-1));
        // Trims and turns each run of whitespace, line breaks included, into one space.
        Assert.Equal("a b", Utils.CorrectTermin(" a\r\n   b "));
    }

    [Fact]
    public void GridColumnsAndEditorsFromAClassifier()
    {
        int cl = Db.Classifier();
        Db.Term(cl, "Alpha", "<name>Alpha</name>");
        // The element name here is c rather than col. The class column without a classifier id and
        // the column without a code must get no grid column.
        string structure = "<c code=\"flag\" name=\"Флаг\" type=\"bool\" displ=\"1\"/><c code=\"d\" name=\"Дата\" type=\"date\" displ=\"1\"/>"
            + "<c code=\"n\" name=\"Число\" type=\"number\" displ=\"1\" minval=\"1\" maxval=\"9\" mantnum=\"2\"/>"
            + "<c code=\"ref\" name=\"Ссылка\" type=\"class|" + cl + "\" displ=\"0\"/><c code=\"bad\" name=\"Без\" type=\"class\" displ=\"1\"/>"
            + "<c code=\"memo\" name=\"Текст\" type=\"text\" maxlen=\"1000\" displ=\"1\"/><c code=\"img\" name=\"Рис\" type=\"image\" displ=\"1\"/>"
            + "<c name=\"Без кода\" displ=\"1\"/>";
        GridColumnCollection columns = new GridView().Columns;
        Utils.GetClassifierColumns(columns, structure);

        // Three fixed columns come first, then one per remaining code in structure order.
        Assert.Equal(new[] { "CLT_ID", "STATUS", "DATE_ARCH", "flag", "d", "n", "ref", "memo", "img" },
            columns.Cast<GridColumn>().Select(c => c.FieldName));
        Assert.IsType<RepositoryItemCheckEdit>(columns["flag"].ColumnEdit);
        Assert.IsType<RepositoryItemDateEdit>(columns["d"].ColumnEdit);
        RepositoryItemSpinEdit spin = (RepositoryItemSpinEdit)columns["n"].ColumnEdit;
        // mantnum 2 gives an increment of 0.01, that is 10 to the power -2, and minval and maxval
        // give the range 1 to 9.
        Assert.Equal(new[] { 0.01m, 1, 9 }, new[] { spin.Increment, spin.MinValue, spin.MaxValue });
        Assert.True(spin.IsFloatValue);
        // displ 0 hides the column; its look-up shows only the displayed columns of the referenced
        // classifier and binds that classifier's one active term.
        Assert.False(columns["ref"].Visible);
        RepositoryItemGridLookUpEdit lookUp = (RepositoryItemGridLookUpEdit)columns["ref"].ColumnEdit;
        Assert.Equal(new[] { "name" }, lookUp.View.Columns.Cast<GridColumn>().Where(c => c.Visible).Select(c => c.FieldName));
        Assert.Single(((DataTable)lookUp.DataSource).Rows);
        Assert.IsType<RepositoryItemMemoEdit>(columns["memo"].ColumnEdit);
        // A text column gets a memo editor 120 wide.
        Assert.Equal(120, columns["memo"].Width);
        Assert.IsType<RepositoryItemPictureEdit>(columns["img"].ColumnEdit);

        GridLookUpEdit edit = new GridLookUpEdit();
        Utils.GetStandaloneLookUpClassifier(edit, cl.ToString());
        // The id column is hidden and the displayed name column shown.
        Assert.False(edit.Properties.View.Columns["CLT_ID"].Visible);
        Assert.True(edit.Properties.View.Columns["name"].Visible);
        ImageComboBoxEdit combo = new ImageComboBoxEdit();
        Utils.FillComboFromTermin(combo, cl, true);
        // With true a <нет> item comes before the terms; CLT_NAME as the value member makes each
        // item's value the term's name.
        Assert.Equal(new[] { "<нет>", "Alpha" }, combo.Properties.Items.Select(i => i.Description));
        RepositoryItemImageComboBox items = new RepositoryItemImageComboBox();
        Utils.FillComboFromTermin(items, cl, false, "CLT_NAME");
        Assert.Equal("Alpha", Assert.Single(items.Items).Value);
    }

    [Fact]
    public void Organizations()
    {
        // The organization's type element refers to an owner-type term, whose name is put before
        // the organization's name.
        Db.Classifier(OrgStruct, 1);
        int owner = Db.Term(OwnerTypes, "ООО", "<name>ООО</name>");
        int org = Db.Term(1, "\"Грунт\"", "<name>\"Грунт\"</name><type>" + owner + "</type>");
        Assert.Contains(DBHelper.GetOrgListForDropdown().Rows.Cast<DataRow>(), r => (int)r["CLT_ID"] == org);
        // The organization name is shown in double quotes whether or not it was stored with them;
        // an unknown id gives an empty string.
        Assert.Equal("ООО \"Грунт\"", DBHelper.GetOrgTypeAndName(org));
        Assert.Equal("", DBHelper.GetOrgTypeAndName(-1));
        // Names match ignoring quotes and case within one owner type; the organization's own id
        // leaves it out.
        Assert.True(DBHelper.ExistsOrg(0, "грунт", owner));
        Assert.False(DBHelper.ExistsOrg(org, "грунт", owner));
        Assert.False(Utils.OrgRefsExists(org));
        // A Fund_out row that refers to the organization counts as a reference.
        Db.Exec("insert into Main.Fund_out (CLT_ID_OUT_REC) values (@p0)", org);
        Assert.True(Utils.OrgRefsExists(org));

        // Owner types named in the setting are left out of the name.
        Db.Setting("ExcludeOwnerTypeNames", "<val_str>ГУП, МУП</val_str>");
        int excluded = Db.Term(OwnerTypes, "ГУП", "<name>ГУП</name>");
        int water = Db.Term(1, "Вода", "<name>Вода</name><type>" + excluded + "</type>");
        Assert.Equal("\"Вода\"", DBHelper.GetOrgTypeAndName(water));
    }

    [Fact]
    public void Settings()
    {
        // These defaults hold only while the database has none of these settings; an empty setting
        // value also reads as false.
        Assert.Equal("", DBHelper.GetGGOKGADirector());
        Assert.False(DBHelper.GetInventCriticalBoreDate());
        Db.Setting("InventCriticalNotCarbHardness", "");
        Assert.False(DBHelper.GetInventCriticalNotCarbHardness());
        Assert.Equal("", Utils.GetDocLinkStart());
        Db.Setting("GGOKGADirector", "<val_str>Иванов И.И.</val_str>");
        Db.Setting("InventCriticalBoreDate", "<val_bool>True</val_bool>");
        Db.Setting("InventCriticalNotCarbHardness", "<val_bool>false</val_bool>");
        Db.Setting("ESEDDocHyperLinkStart", "<val_str>http://docs/?id=</val_str>");
        // Setting values are XML, so &amp; and &lt; read back as & and <.
        Db.Setting("ESEDDocHyperLinkEnd", "<val_str>/view?a=1&amp;b=&lt;2</val_str>");
        Assert.Equal("Иванов И.И.", DBHelper.GetGGOKGADirector());
        Assert.True(DBHelper.GetInventCriticalBoreDate());
        Assert.False(DBHelper.GetInventCriticalNotCarbHardness());
        Assert.Equal("http://docs/?id=", Utils.GetDocLinkStart());
        Assert.Equal("/view?a=1&b=<2", Utils.GetDocLinkEnd());
    }

    [Fact]
    public void PrefixesAndDistricts()
    {
        // The status letters A, H and F must come back as the three PrefiksStatus constants, and
        // GetPrfIdSpb must give the id of the Санкт-Петербург row.
        Db.Exec("insert into Classif.PREFIKS (PRF_NAME, PRF_STATUS) values (@p0, 'A'), (@p1, 'H'), (@p2, 'F')", "Санкт-Петербург", "Колпино", "Новый");
        DataTable prefixes = DBHelper.GetPrefikses();
        Assert.Equal(DBHelper.PrefiksStatusA, prefixes.Select("PRF_NAME = 'Санкт-Петербург'")[0]["PRF_STATUS"]);
        Assert.Equal(DBHelper.PrefiksStatusH, prefixes.Select("PRF_NAME = 'Колпино'")[0]["PRF_STATUS"]);
        Assert.Equal(DBHelper.PrefiksStatusF, prefixes.Select("PRF_NAME = 'Новый'")[0]["PRF_STATUS"]);
        Assert.Equal(prefixes.Select("PRF_NAME = 'Санкт-Петербург'")[0]["PRF_ID"], Utils.GetPrfIdSpb());
        Db.Exec("insert into Classif.CL_ADM_DISTRICT (ADM_NAME) values (@p0)", "Центральный");
        Assert.Contains(DBHelper.GetAdmDistricts().Rows.Cast<DataRow>(), r => (string)r["ADM_NAME"] == "Центральный");
    }

    [Fact]
    public void GeoClassifierImportBookkeeping()
    {
        int cl = Db.Classifier();
        int process = Utils.GetProcessIdForGeoImport();
        // Two import records, one with 2100 characters of initial data and one with 600 characters
        // of source files; the source files are expected cut to 500.
        Utils.InsertGeoClassifImportInfo(cl, 5, 100, process, new string('x', 2100), "ok");
        Utils.InsertGeoClassifImportInfo(cl, -1, 101, process, "row2", "skip", 7, new string('f', 600));
        DataTable codes = Utils.GetTerminInitialCode(cl);
        Assert.Equal(2, codes.Rows.Count);
        Assert.Equal(500, codes.Select("INITIAL_CODE = 101")[0]["SOURCE_FILES"].ToString().Length);
        // The record made under process is found when asking with a later process id, not with its
        // own.
        Assert.True(Utils.HasEntryByInitialData("row2", cl, process + 1));
        Assert.False(Utils.HasEntryByInitialData("row2", cl, process));
        Assert.Equal(5, Utils.GetIdFromClassifImportInfo(cl, 100));
        // The record for initial code 101 stored id -1, which comes back.
        Assert.Equal(-1, Utils.GetIdFromClassifImportInfo(cl, 101));
        // The next process id is one above the one just used.
        Assert.Equal(process + 1, Utils.GetProcessIdForGeoImport());

        // Order purposes live in classifier 3 and work kinds in classifier 2, found by these fixed
        // names; geopoint kind 1 maps to triangulation, 4 to unknown and 9 to -1.
        int geoItem = Db.Term(3, "Создано при конвертации работ модуля геопункты", "");
        int plan = Db.Term(3, "Создано при конвертации планшетов модуля ПХЦТП", "");
        int triangulation = Db.Term(2, "ГП_Триангуляция", "");
        int unknown = Db.Term(2, "ГП_Неизвестен", "");
        Assert.Equal(geoItem, Utils.GetOrderPurpForGeoItem());
        Assert.Equal(plan, Utils.GetOrderPurpForPlan());
        Assert.Equal(triangulation, Utils.GetOrderWorkKindForGeoItem(1));
        Assert.Equal(unknown, Utils.GetOrderWorkKindForGeoItem(4));
        Assert.Equal(-1, Utils.GetOrderWorkKindForGeoItem(9));
        Assert.Equal(unknown, Utils.GetUnknownWorkKind());
    }

    [Fact]
    public void PlanSheetPaths()
    {
        for (int part = 1; part <= 4; part++)
        {
            // Storage roots for scales 500 and 2000, four parts each, in classifier 24.
            Db.Term(24, "500/" + part, "<code>fs500_" + part + "</code><storage_name>\\\\srv\\p" + part + "\\</storage_name>");
            Db.Term(24, "2000/" + part, "<code>fs2000_" + part + "</code><storage_name>/p2000_" + part + "/</storage_name>");
        }
        Assert.Equal(@"\\srv\p4\", Utils.GetLeftPartOfPlanshetFilePath(500, 4));
        // A ten-digit 500 sheet gives root, first four digits, first seven, then first four plus
        // last four: 1234567890 gives 1234, 1234567, 12346790. The root part depends on the
        // number: part 4 here, part 1 for 1334567890.
        Assert.Equal(@"\\srv\p4\1234\1234567\12346790", Utils.GeneratePlanshetPath("1234567890", 500));
        Assert.Equal(@"\\srv\p1\1334\1334567\13346790", Utils.GeneratePlanshetPath("1334567890", 500));
        // A seven-digit 2000 sheet gives root, first four digits and the whole number.
        Assert.Equal(@"/p2000_3/1335\1335001", Utils.GeneratePlanshetPath("1335001", 2000));
        Assert.Equal(@"/p2000_2/1235\1235001", Utils.GeneratePlanshetPath("1235001", 2000));
        // A wrong length for the scale, non-digits or another scale give an empty string.
        Assert.Equal("", Utils.GeneratePlanshetPath("123456789", 500));
        Assert.Equal("", Utils.GeneratePlanshetPath("12345678", 2000));
        Assert.Equal("", Utils.GeneratePlanshetPath("ab34567890", 500));
        Assert.Equal("", Utils.GeneratePlanshetPath("1234567", 1000));
    }

    [Fact]
    public void Corrosiveness()
    {
        // A classifier 212 row with K_val 25: asking for 24 returns its c095 and c085, while
        // asking for 2 gives zeros.
        Db.Term(212, "25", "<K_val>25</K_val><c085>0.8</c085><c095>0.9</c095>");
        Utils.GetValuesFromE2(24, out double k095, out double k085);
        Assert.Equal(new[] { 0.9, 0.8 }, new[] { k095, k085 });
        Utils.GetValuesFromE2(2, out k095, out k085);
        Assert.Equal(new[] { 0.0, 0.0 }, new[] { k095, k085 });

        // The flag switches the scale: with true a larger value lowers the rating (10 high, 50
        // medium), with false it raises it (0.05 low, 0.3 high).
        Assert.Equal("высокая", Utils.GetValuesFromCorrSteel(true, 10));
        Assert.Equal("средняя", Utils.GetValuesFromCorrSteel(true, 50));
        Assert.Equal("низкая", Utils.GetValuesFromCorrSteel(false, 0.05));
        Assert.Equal("высокая", Utils.GetValuesFromCorrSteel(false, 0.3));

        // Twelve ratings come back, one per position; null marks a rating these inputs do not
        // give.
        string[] water = Utils.GetValuesCorrosiveGround(300, 2, 7, 20, 4, 30, 5, 60, 300, 0.5, true, true);
        Assert.Equal(new[] { "неагрес", "неагрес", "низкая", "низкая", "низкая", "средняя", "средняя", "низкая", "низкая", "высокая", "низкая", null },
            water);
        string[] soil = Utils.GetValuesCorrosiveGround(1200, -1, 7.8, -1, 0, 0.015, 0.01, 0.003, 600, 0.02, false, false);
        Assert.Equal(new[] { null, "низкая", null, "средняя", "средняя", null, "средняя", "высокая", "средняя", "средняя", "высокая", "средняя" },
            soil);
        // Sulphates below the low band, hardness 5.3 and pH 6.0 in permeable water.
        string[] edges = Utils.GetValuesCorrosiveGround(100, 2, 6.0, -1, 5.3, 0, 0, 0, 0, 0, true, true);
        Assert.Equal(new[] { "низкая", "неагрес", "средняя" }, new[] { edges[1], edges[3], edges[5] });
    }

    [Fact]
    public void GetMaxTableIdGivesTheLargestKeyOrZero()
    {
        // The term just saved must hold the largest CLT_ID; a table with no values in the column
        // gives 0.
        int id = Db.Term(Db.Classifier(), "Last", "");
        Assert.Equal(id, DBHelper.GetMaxTableID("Classif", "CL_TERMIN", "CLT_ID"));
        Assert.Equal(0, DBHelper.GetMaxTableID("Main", "Orders", "CLT_ID_EXECUTOR"));
    }
}
