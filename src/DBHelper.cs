/*
 * Reads and writes a set of classifier tables in a SQL Server database: terms, soil classes,
 * kinds, groups, subkinds, factor ranges, textures, geo indexes, symbols, coordinate systems and
 * lookup value tables. Most methods build an SQL text and pass it, with parallel arrays of
 * parameter names and values, to DBEngine, which holds the connection string used throughout. They
 * return a DataTable, a success flag taken from the affected-row count, or an id as text. Many
 * deletions are soft: the row gets STATUS 'H' plus an archive date and login, and readers filter
 * on STATUS 'A' or <> 'H'. The Exists* methods look for a duplicate name while excluding the row
 * being edited by its id. Shared state is the DS dataset, which is loaded, handed out and saved
 * through the subkind-adj methods, and LastErrorMessage, which SaveTermin sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DRARARO_Utils;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using NorroTix.SoilsTableAdapters;

namespace NorroTix
{
    /// <summary>
    /// Every member is static, so DS and LastErrorMessage are shared by all callers in the process,
    /// and nothing here locks around them.
    /// </summary>
    public static class DBHelper
    {
        #region Переменные и свойства
        /// <summary>
        /// Display labels that GetPrefikses puts in place of the stored PRF_STATUS codes 'A', 'H'
        /// and 'F', in that order; changing a label changes only what readers of that query see,
        /// not the stored code.
        /// </summary>
        public const string PrefiksStatusA = "актуальное";
        public const string PrefiksStatusH = "в истории";
        public const string PrefiksStatusF = "формируется";

        /// <summary>
        /// Created once by the static constructor and never replaced. LoadSoilSubkindADJ fills its
        /// CL_SOIL_SUBKIND_ADJ table, GetSoilSubkindADJ returns that same table, and
        /// SaveSoilSubkindADJ writes its pending changes back, so those calls work on one shared
        /// instance in that order.
        /// </summary>
        public static CL_SOIL DS { get; private set; }

        /// <summary>
        /// Only SaveTermin assigns this, when both the name and the XML are empty, and nothing here
        /// clears it on success, so it is meaningful only right after SaveTermin has returned an
        /// empty string.
        /// </summary>
        public static string LastErrorMessage;
        #endregion

        #region Конструкторы
        /// <summary>
        /// A static constructor runs before any member is first used, so DS is set before the
        /// adapter methods touch it.
        /// </summary>
        static DBHelper()
        {
            DS = new CL_SOIL();
        }
        #endregion

        #region Классификаторы почвоведения
        /// <summary>
        /// Reloads the given Soils dataset: it is cleared, constraints are switched off, fifteen
        /// tables are each copied from a fresh typed adapter that gets its own new SqlConnection on
        /// DBEngine.connectionString, and then constraints are switched back on. If any adapter
        /// throws partway, the method leaves with some tables loaded and constraints still off.
        /// </summary>
        public static void FillSoilClassifiers(Soils SoilDS)
        {
            SoilDS.Clear();
            SoilDS.EnforceConstraints = false;//временно отключаем constraints, ибо порядок выгрузки в таблицы одному Аллаху известен!

            //заполняем данными каждую таблицу, перед этим очистив ее
            new CL_FACTOR_TYPE_VAL_RANGETableAdapter() { Connection = new SqlConnection(DBEngine.connectionString) }
                .GetData().CopyToDataTable(SoilDS.CL_FACTOR_TYPE_VAL_RANGE, LoadOption.OverwriteChanges);                            
            // GetData returns a separate table, and CopyToDataTable with OverwriteChanges makes
            // each loaded row both its current and original version, so after the load the dataset
            // holds no pending changes to save.
            new CL_FACTOR_TYPE_VALUETableAdapter() { Connection = new SqlConnection(DBEngine.connectionString) }
                .GetData().CopyToDataTable(SoilDS.CL_FACTOR_TYPE_VALUE, LoadOption.OverwriteChanges);            
            new CL_FACTOR_TYPETableAdapter() { Connection = new SqlConnection(DBEngine.connectionString) }
                .GetData().CopyToDataTable(SoilDS.CL_FACTOR_TYPE, LoadOption.OverwriteChanges);            
            new CL_GEO_INDEXTableAdapter() { Connection = new SqlConnection(DBEngine.connectionString) }
                .GetData().CopyToDataTable(SoilDS.CL_GEO_INDEX, LoadOption.OverwriteChanges);            
            new CL_PATTERNTableAdapter() { Connection= new SqlConnection(DBEngine.connectionString) }
                .GetData().CopyToDataTable(SoilDS.CL_PATTERN, LoadOption.OverwriteChanges);            
            new CL_SOIL_CLASSTableAdapter() { Connection = new SqlConnection(DBEngine.connectionString)}
                .GetData().CopyToDataTable(SoilDS.CL_SOIL_CLASS, LoadOption.OverwriteChanges);            
            new CL_SOIL_GROUP_FACTORTableAdapter() { Connection = new SqlConnection(DBEngine.connectionString)}
                .GetData().CopyToDataTable(SoilDS.CL_SOIL_GROUP_FACTOR, LoadOption.OverwriteChanges);            
            new CL_SOIL_GROUP_TYPETableAdapter() { Connection = new SqlConnection(DBEngine.connectionString)}
                .GetData().CopyToDataTable(SoilDS.CL_SOIL_GROUP_TYPE, LoadOption.OverwriteChanges);            
            new CL_SOIL_GROUPTableAdapter() { Connection = new SqlConnection(DBEngine.connectionString)}
                .GetData().CopyToDataTable(SoilDS.CL_SOIL_GROUP, LoadOption.OverwriteChanges);            
            new CL_SOIL_KINDTableAdapter() { Connection = new SqlConnection(DBEngine.connectionString)}
                .GetData().CopyToDataTable(SoilDS.CL_SOIL_KIND, LoadOption.OverwriteChanges);            
            new CL_SOIL_SUBKIND_ADJTableAdapter() { Connection = new SqlConnection(DBEngine.connectionString)}
                .GetData().CopyToDataTable(SoilDS.CL_SOIL_SUBKIND_ADJ, LoadOption.OverwriteChanges);            
            new CL_SOIL_SUBKINDTableAdapter() { Connection = new SqlConnection(DBEngine.connectionString) }
                .GetData().CopyToDataTable(SoilDS.CL_SOIL_SUBKIND, LoadOption.OverwriteChanges);            
            new CL_TEXTURE_PATTERNTableAdapter() { Connection = new SqlConnection(DBEngine.connectionString) }
                .GetData().CopyToDataTable(SoilDS.CL_TEXTURE_PATTERN, LoadOption.OverwriteChanges);            
            new CL_TEXTURETableAdapter() { Connection = new SqlConnection(DBEngine.connectionString) }
                .GetData().CopyToDataTable(SoilDS.CL_TEXTURE, LoadOption.OverwriteChanges);
            new CL_UNITTableAdapter() { Connection = new SqlConnection(DBEngine.connectionString) }
                .GetData().CopyToDataTable(SoilDS.CL_UNIT, LoadOption.OverwriteChanges);

            // Re-enabling constraints checks every loaded row at once; a row whose parent row is
            // missing makes this line throw a ConstraintException, and constraints then stay off.
            SoilDS.EnforceConstraints = true;       
        }
        #endregion

        #region Организации
        /// <summary>
        /// Returns every row and column of the OrgListView view with no parameters and no
        /// filtering.
        /// </summary>
        public static System.Data.DataTable GetOrgListForDropdown()
        {
            string q = "select * from [Main].[OrgListView]";

            return DBEngine.GetDataTable(q);
        }

        /// <summary>
        /// Builds a display label for an organisation term: the owner term's name, a space, and the
        /// organisation name in double quotes. Example: owner "Institute", CLT_NAME "\"North\""
        /// gives 'Institute "North"'. When the owner name appears in the Excludes text, the result
        /// is '"North"'. An unknown id returns "".
        /// </summary>
        public static string GetOrgTypeAndName(int OrgID)
        {
            string result = "";
            // The owner row is found by comparing its CLT_ID, as text, with the text of the <type>
            // element in the organisation's CLT_DATA XML. Because the join is inner, an
            // organisation whose XML has no matching type produces no row, and the method returns
            // an empty string.
            string q = @"select t.CLT_NAME OrgName, t2.CLT_ID OwnerID, t2.CLT_NAME OwnerName,
dbo.ufnGetExcludeOwnerTypeNames() as Excludes
from Classif.CL_Termin t
inner join Classif.CL_TERMIN t2 on 
CAST(t2.CLT_ID as varchar(12)) = 
CAST(t.clt_data.query('(type/text())') as varchar(12))
where t.CLT_ID =@CLT_ID";

            DataTable orgs = DBEngine.GetDataTable(System.Data.CommandType.Text, q, new string[] { "CLT_ID" }, new object[] { OrgID });
            if (orgs.Rows.Count == 0)
            {
                return result;
            }
            
            // Only the first row is used if the join yields more than one.
            string ownerName = orgs.Rows[0]["OwnerName"].ToString();
            // The test is a case-insensitive substring search, so an owner name that appears
            // anywhere in the Excludes text, even inside a longer name, is dropped. A NULL
            // Excludes becomes "" and drops nothing unless the owner name is itself empty.
            if (orgs.Rows[0]["Excludes"].ToString().ToLower().Contains(ownerName.ToLower()))
            {
                ownerName = "";
            }

            // The outer double quotes of the stored name are stripped before new ones are added,
            // so a name stored with or without quotes shows with exactly one pair. The final Trim
            // removes the leading space left when the owner name was cleared.
            result = ownerName + " \"" + orgs.Rows[0]["OrgName"].ToString().TrimStart('"').TrimEnd('"') + "\"";
            return result.Trim();
        }

        /// <summary>
        /// True when another non-archived term of classifier 1 with the same owner type has an
        /// equal name. Both sides are normalised the same way: double and single quotes, line feeds
        /// and carriage returns are removed, the text is trimmed and upper-cased, and it then
        /// passes through ufnDeleteInnerSpaces. CLT_ID is the term being edited and is excluded, so
        /// saving it unchanged does not count as a duplicate.
        /// </summary>
        public static bool ExistsOrg(int CLT_ID, string OrgName, int OwnerTypeID)
        {
            // Classifier id 1 is the same id that GetOrgStructFromClType reads.
            int cl_id = 1;
            string q = @"select 1 
from Classif.CL_Termin t
inner join Classif.CL_TERMIN t2 on CAST(t2.CLT_ID as varchar(12)) = cast(t.clt_data.query('(type/text())') as varchar(12))
where t.STATUS <> 'H' 
and t.CL_ID = @CL_ID  and t2.CLT_ID =@OwnerTypeID
and dbo.ufnDeleteInnerSpaces(upper(ltrim(rtrim(replace(replace(replace(replace(t.CLT_NAME,'""',''), '''',''),char(10),''),char(13),''))))) 
    = dbo.ufnDeleteInnerSpaces(upper(ltrim(rtrim(replace(replace(replace(replace(@OrgName,'""',''), '''',''),char(10),''),char(13),''))))) 
and t.CLT_ID <> @CLT_ID";
            // The names array and the values array are paired index by index, so their order here
            // need not follow the order of the parameters in the SQL text.
            return DBEngine.GetDataTable(System.Data.CommandType.Text, q, new string[] { "CL_ID", "OrgName", "CLT_ID", "OwnerTypeID" },
                new object[] { cl_id, OrgName, CLT_ID, OwnerTypeID })
                    .Rows.Count > 0;
        }
        #endregion

        #region Почвы
        /// <summary>
        /// Duplicate check for adjective names that only trims and ignores case. Unlike the other
        /// Exists* methods it does not strip quotes or pass through ufnDeleteInnerSpaces, so 'A  B'
        /// and 'A B' count as different names here.
        /// </summary>
        public static bool ExistsSubkindAdj(int SSA_ID, string SSA_NAME)
        {
            string q = @"select 1 from Classif.CL_SOIL_SUBKIND_ADJ where STATUS <> 'H' 
and SSA_ID <> @SSA_ID and upper(ltrim(rtrim(SSA_NAME))) = upper(ltrim(rtrim(@SSA_NAME)))";
            return DBEngine.GetDataTable(System.Data.CommandType.Text, q, new string[] { "SSA_ID", "SSA_NAME" },
                new object[] { SSA_ID, SSA_NAME }).Rows.Count > 0;
        }

        public static bool ExistsTextureName(string TextureName, string CLT_ID)
        {
            // A null or empty id becomes 0, the value used for a texture that has not been saved
            // yet; any other text must be an integer or Convert.ToInt32 throws before the query
            // runs.
            int id = string.IsNullOrEmpty(CLT_ID) ? 0 : Convert.ToInt32(CLT_ID);
            string q = @"select 1 from Classif.CL_TEXTURE where STATUS <> 'H' and 
				dbo.ufnDeleteInnerSpaces(upper(ltrim(rtrim(replace(replace(replace(replace(CLT_NAME,'""',''), '''',''),char(10),''),char(13),''))))) = 
				dbo.ufnDeleteInnerSpaces(upper(ltrim(rtrim(replace(replace(replace(replace(@CLT_NAME,'""',''), '''',''),char(10),''),char(13),'')))))
				and CLT_ID <> @CLT_ID";

            return DBEngine.GetDataTable(System.Data.CommandType.Text, q, new string[] { "CLT_NAME", "CLT_ID" },
                new object[] { TextureName, id }).Rows.Count > 0;
        }

        public static bool ExistsSoilKindName(string SoilKindName, string SKGroup, string SKSubGroup1, string SKSubGroup2, 
            string SKType1, string SKType2, string SK_ID)
        {
            int id = string.IsNullOrEmpty(SK_ID) ? 0 : Convert.ToInt32(SK_ID);
            string q = @"select 1 from Classif.CL_SOIL_KIND where STATUS <> 'H'  
				and dbo.ufnDeleteInnerSpaces(upper(ltrim(rtrim(replace(replace(replace(replace(SK_KIND,'""',''), '''',''),char(10),''),char(13),''))))) = 
				dbo.ufnDeleteInnerSpaces(upper(ltrim(rtrim(replace(replace(replace(replace(@SK_KIND,'""',''), '''',''),char(10),''),char(13),'')))))
				and " + GetCondition("SK_GROUP", SKGroup) + " and " + GetCondition("SK_SUBGROUP1", SKSubGroup1) + 
                " and " + GetCondition("SK_SUBGROUP2", SKSubGroup2) + " and " + 
                GetCondition("SK_TYPE1", SKType1) + " and " + GetCondition("SK_TYPE2", SKType2) + " and SK_ID <> @SK_ID";

            return DBEngine.GetDataTable(System.Data.CommandType.Text, q, new string[] {"SK_KIND", "SK_GROUP", "SK_SUBGROUP1",
                "SK_SUBGROUP2", "SK_TYPE1", "SK_TYPE2", "SK_ID"},
                new object[] { SoilKindName, SKGroup, SKSubGroup1, SKSubGroup2, SKType1, SKType2, id }).Rows.Count > 0;
        }

        /// <summary>
        /// Empty or null values map to 'is null' because an '=' comparison with NULL never matches.
        /// fieldName goes into the SQL text unquoted and doubles as the parameter name, so it has
        /// to be a real column name.
        /// </summary>
        private static string GetCondition(string fieldName, string value)
        {
            return !string.IsNullOrEmpty(value) ? fieldName + " = @" + fieldName : fieldName + " is null";
        }

        /// <summary>
        /// Same normalised duplicate test as ExistsTextureName, limited to one classifier; the term
        /// being edited is excluded through its id, with empty meaning 0.
        /// </summary>
        public static bool ExistsTerminName(string CL_ID, string TerminName, string CLT_ID)
        {
            int id = string.IsNullOrEmpty(CLT_ID) ? 0 : Convert.ToInt32(CLT_ID);
            string q = @"select 1 from Classif.CL_Termin where STATUS <> 'H' and 
				CL_ID = @CL_ID 
                and 
				dbo.ufnDeleteInnerSpaces(upper(ltrim(rtrim(replace(replace(replace(replace(CLT_NAME,'""',''), '''',''),char(10),''),char(13),''))))) = 
				dbo.ufnDeleteInnerSpaces(upper(ltrim(rtrim(replace(replace(replace(replace(@CLT_NAME,'""',''), '''',''),char(10),''),char(13),'')))))
				and CLT_ID <> @CLT_ID";

            return DBEngine.GetDataTable(System.Data.CommandType.Text, q, new string[] { "CL_ID", "CLT_NAME", "CLT_ID" },
                new object[] { CL_ID, TerminName, id }).Rows.Count > 0;
        }

        /// <summary>
        /// Returns the id of the first active term in the classifier whose trimmed name matches,
        /// ignoring case, or 0 when there is none. It does not strip quotes or inner spaces the way
        /// ExistsTerminName does, so a name that ExistsTerminName reports as taken can still give 0
        /// here.
        /// </summary>
        public static int GetTerminIdByName(string CL_ID, string TerminName)
        {
            string q = @"select CLT_ID from Classif.CL_Termin where STATUS <> 'H' 
                        and CL_ID=@CL_ID and upper(ltrim(rtrim(CLT_NAME)))=upper(ltrim(rtrim(@CLT_NAME)))";

            DataTable dt = DBEngine.GetDataTable(System.Data.CommandType.Text, q, new string[] { "CL_ID", "CLT_NAME" }, new object[] { CL_ID, TerminName });
            return dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0][0]) : 0;
        }
        #endregion

        #region Базовые методы
        /// <summary>
        /// The three names are placed into the SQL text as they are, so they must be valid schema,
        /// table and column names. On an empty table max() still returns one row holding NULL,
        /// which becomes 0.
        /// </summary>
        public static int GetMaxTableID(string SchemaName, string TableName, string PkFieldName)
        {
            var res = DBEngine.GetDataTable(String.Format("select max({0}) from {1}.{2}", PkFieldName, SchemaName, TableName)).Rows;
            // возвращаем 0, если в таблице запись не обнаружена
            if (res[0][0] == DBNull.Value)
                return 0;
            return res.Count != 0 ? Convert.ToInt32(res[0][0]) : 0;
        }

        //Получить справочники
        public static System.Data.DataSet GetClassifiers()
        {
            // Only active classifier types, ordered by name and returned as a DataSet.
            return DBEngine.ExecQuery("select * from Classif.CL_TYPE where STATUS='A' order by cl_name");
        }

        /// <summary>
        /// Unlike the overload without arguments, this one does not filter on STATUS, so an
        /// archived type is returned too. Copy() produces a table that belongs to no DataSet, which
        /// Tables.Add requires.
        /// </summary>
        public static System.Data.DataSet GetClassifiers(string CL_ID)
        {
            DataSet ds = new DataSet();
            ds.Tables.Add(DBEngine.GetDataTable(CommandType.Text, "select * from Classif.CL_TYPE where cl_id = @CL_ID",
                new string[] { "CL_ID" }, new object[] { CL_ID }).Copy());
            return ds;
        }

        //Получить термин
        public static System.Data.DataRow GetTermin(string CLT_ID)
        {
            // Does not filter on STATUS, so an archived term is returned with its STATUS value.
            // Returns null when no term has that id.
            string q = "select CLT_ID, CLT_NAME, CLT_DATA, STATUS from Classif.CL_TERMIN where clt_id = @CLT_ID";
            
            DataTable t = DBEngine.GetDataTable(System.Data.CommandType.Text, q, 
                new string[] { "CLT_ID" }, new object[] { CLT_ID });

            return t.Rows.Count > 0 ? t.Rows[0] : null;
        }

        //Получить термины
        public static System.Data.DataTable GetTerminsForClassifier(string CL_ID, string SqlWhere, bool AllData)
        {
            // AllData true returns terms of every status together with STATUS and DATE_ARCH; false
            // returns only active terms and omits those columns. Both lists are ordered by name.
            string q = AllData ? "select CLT_ID, CLT_NAME, CLT_DATA, STATUS, DATE_ARCH from Classif.CL_TERMIN where cl_id = @CL_ID" 
                + " order by clt_name" : 
                "select CLT_ID, CLT_NAME, CLT_DATA  from Classif.CL_TERMIN where STATUS='A' and cl_id = @CL_ID order by clt_name";

            // SqlWhere is raw SQL placed right after 'where' and joined with 'and'. Example:
            // "CLT_ID > 10" with AllData false gives "where CLT_ID > 10 and  STATUS='A' and cl_id
            // = @CL_ID". Replace acts on every lowercase 'where', and each of the two query texts
            // contains exactly one.
            if (!string.IsNullOrEmpty(SqlWhere))
                q = q.Replace("where", "where " + SqlWhere + " and ");

            return DBEngine.GetDataTable(CommandType.Text, q, new string[] { "CL_ID" }, new object[] { CL_ID });
        }

        //Добавление\Обновление термина
        public static string SaveTermin(string CL_ID, string CLT_ID, string CLT_NAME, string XmlData)
        {
            string res = "";
            //в классификаторах в том числе и могут быть пустые значения
            if (CLT_NAME.Length == 0 && XmlData.Length == 0)
            {
                LastErrorMessage = "Не введено значение обязательного поля \"Наименование\".";
                return res;
            }
                        
            string q;
            if (CLT_ID.Length == 0 || CLT_ID == "0")
            {
                // The new key is read with SCOPE_IDENTITY in the same batch, so another session's
                // insert does not change it.
                q = "insert Classif.CL_TERMIN (cl_id, clt_name, clt_data) values (@cl_id, @clt_name, @clt_data); select SCOPE_IDENTITY()";
                // SCOPE_IDENTITY comes back as the only cell of the only row; it is a decimal
                // value, and ToString gives plain digits such as "42".
                res = DBEngine.GetDataTable(CommandType.Text, q, new string[] {"cl_id", "clt_name", "clt_data" },
                    new object[] { CL_ID, CLT_NAME.Length > 200 ? CLT_NAME.Substring(0, 200) : CLT_NAME, XmlData }).Rows[0][0].ToString();
            }
            else
            {
                q = "update Classif.CL_TERMIN set clt_name=@CLT_NAME, clt_data=@clt_data where clt_id=@CLT_ID";
                DBEngine.ExecCommand(CommandType.Text, q, new string[] { "CLT_ID", "CLT_NAME", "clt_data" },
                    new object[] { CLT_ID, CLT_NAME.Length > 200 ? CLT_NAME.Substring(0, 200) : CLT_NAME, XmlData });
                // CLT_ID is returned as passed, whether or not the update matched a row.
                res = CLT_ID;
            }

            return res;
        }

        /// <summary>
        /// Archives the term with STATUS 'H', the current date and the login, then hard-deletes its
        /// rows in Admin.GEO_CLASSIF_IMPORT_INFO. The two commands are sent one after the other, so
        /// if the second fails the term is still archived.
        /// </summary>
        public static void DeleteTermin(string CLT_ID)
        {
            DBEngine.ExecCommand(CommandType.Text, "update Classif.CL_TERMIN set status='H', date_arch=GetDate(), archiver=original_login() where clt_id = @CLT_ID",
                new string[] { "CLT_ID" }, new object[] { CLT_ID });
            DBEngine.ExecCommand(CommandType.Text, "delete from Admin.GEO_CLASSIF_IMPORT_INFO where clt_id = @CLT_ID",
                new string[] { "CLT_ID" }, new object[] { CLT_ID });
        }

        //Удалить вид почв
        public static bool Delete_Soil_Kind(string SK_ID)
        {
            // A kind that still has any group row, of any status, is left alone and false is
            // returned. count(1) always yields exactly one row, so Rows[0][0] exists. Otherwise
            // the kind is archived, and the result is true when the update changed at least one
            // row.
            if (DBEngine.GetDataTable(CommandType.Text, "select count(1) from  classif.cl_soil_group where sk_id = @SK_ID",
                new string[] { "SK_ID" }, new object[] { SK_ID }).Rows[0][0].ToString() != "0")
                return false;

            return DBEngine.ExecCommand(CommandType.Text, "update classif.cl_soil_kind set status='H', date_arch=GetDate(), archiver=original_login()  where sk_id = @SK_ID",
                new string[] { "SK_ID" }, new object[] { SK_ID }) > 0;
        }
        #endregion

        #region Получить классификаторы почв
        //Получить классификаторы почв
        public static XmlDocument GetSoilClassifiersXML()
        {
            return GetSoilClassifiersXML(null);
        }

        //Получить классификаторы почв
        public static XmlDocument GetSoilClassifiersXML(DateTime? FromDate)
        {
            // Wraps the second column of every row the stored procedure returns in one <Soils>
            // root element carrying the namespace written below, then parses the whole text. Each
            // fragment must be XML that fits inside that root, or LoadXml throws an XmlException.
            // When the procedure returns no rows, the result is an empty Soils element.
            string sp = "uspGetSoilClassifiersXML";
            DataTable dt = DBEngine.GetDataTable(System.Data.CommandType.StoredProcedure, sp);
            
            System.Text.StringBuilder sb = new StringBuilder();
            sb.Append("<Soils xmlns=\"http://tempuri.org/Soils.xsd\">");
            foreach (DataRow dr in dt.Rows)
                 sb.Append(dr[1].ToString());

            sb.Append("</Soils>");

            var xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(sb.ToString());
            return xmlDoc;
        }

        /// <summary>
        /// The CASE maps the stored PRF_STATUS codes to the three label constants, and any other
        /// code becomes NULL. The labels are inserted into the SQL as string literals, so they must
        /// not contain a single quote.
        /// </summary>
        public static DataTable GetPrefikses()
        {
            string q = String.Format(@"SELECT PRF_ID, CODE_T_PK, CODE_ST_PK
                                  ,CODE_P_PK, CODE_S_PK, GEONIM_ID, TPNM_ID
                                  ,VT_ID, SQROBJ_ID, PRF_NAME, PRF_PRINT_NAME
                                  ,PRF_SNAME_PR, PRF_SNAME_ST, PRF_CODE
                                  ,case when PRF_STATUS='A' THEN '{0}' 
                                        when PRF_STATUS='H' THEN '{1}'
                                        when PRF_STATUS='F' THEN '{2}'
                                    end as PRF_STATUS
                              FROM Classif.PREFIKS", PrefiksStatusA, PrefiksStatusH, PrefiksStatusF);
            return DBEngine.ExecQuery(q).Tables[0];
        }

        //Получить классы почв
        public static System.Data.DataTable GetSoilClasses()
        {            
            // The adapter's connection is pointed at DBEngine.connectionString before
            // GetActualData runs, so the query uses the same database as the rest of this class
            // rather than the adapter's own setting. The other adapter-based methods do the same.
            CL_SOILTableAdapters.CL_SOIL_CLASSTableAdapter ad = new CL_SOILTableAdapters.CL_SOIL_CLASSTableAdapter();
            ad.Connection.ConnectionString = DBEngine.connectionString;
            return ad.GetActualData();
        }

        //Получить почвенные группы
        public static System.Data.DataTable GetSoilGroups(string SK_ID)
        {            
            // Returns only active groups of one kind. The inner join to CL_SOIL_GROUP_TYPE drops
            // groups whose GT_ID has no type row, even though no type column is selected.
            string q = @"select g.SG_ID, g.SK_ID, g.GT_ID
                            from Classif.CL_SOIL_GROUP g
                            inner join Classif.CL_SOIL_GROUP_TYPE gt on g.GT_ID = gt.GT_ID            
                            where g.Status='A'
                             and g.SK_ID = @SK_ID";
            
            return DBEngine.GetDataTable(System.Data.CommandType.Text, q, new string[] { "SK_ID" }, new object[] { SK_ID });
        }
                
        //Получить факторы почв
        public static DataTable GetFactorTypes(string SG_ID)
        {
            // Both the group and its factor link must be active, but the status of the factor type
            // itself is not checked; the result is ordered by factor name.
            string q = @"select g.SG_ID, ft.FT_ID, ft.FT_NAME, ft.FT_CODE		                            
                            from Classif.CL_SOIL_GROUP g                             
                            inner join Classif.CL_SOIL_GROUP_FACTOR gf on g.SG_ID = gf.SG_ID
                            inner join Classif.CL_FACTOR_TYPE ft on ft.FT_ID = gf.FT_ID                             
                           where g.Status='A' and gf.Status='A' and g.SG_ID = @SG_ID order by ft.FT_NAME";
            return DBEngine.GetDataTable(System.Data.CommandType.Text, q, new string[] { "SG_ID" }, new object[] { SG_ID });
        }

        //Получить подвиды почв
        public static DataTable GetSoilSubkinds(string SG_ID)
        {
            // SS_COLOR is the R;G;B text, for example 12, 200 and 7 give "12;200;7". Under SQL
            // Server's default NULL concatenation, one NULL component makes the whole colour NULL.
            // The left join keeps subkinds that have no texture, with CLT_IMAGE NULL.
            string q = @"select s.SS_ID, s.SS_NAME, s.CLT_ID, s.CLT_BORE_ID, s.SG_ID, t.CLT_IMAGE,
                            cast(SS_FC_R as varchar) + ';' + 
                                   cast(SS_FC_G as varchar) + ';' + 
                                   cast(SS_FC_B as varchar) as SS_COLOR,
                            SS_ENABLE, SS_DESCR
                            from Classif.CL_SOIL_SUBKIND s  
                            left outer join Classif.CL_TEXTURE t on t.CLT_ID = s.CLT_ID
                           where s.Status='A' and s.SG_ID = @SG_ID order by s.SS_ID";
            return DBEngine.GetDataTable(System.Data.CommandType.Text, q, new string[] { "SG_ID" }, new object[] { SG_ID });
        }

        public static DataTable GetFactorTypeVals(string SS_ID)
        {
            // Returns the active value ranges of one subkind with the factor name, ordered by that
            // name. VR_MIN and VR_MAX can be NULL, because UpdateFactorTypeValRange stores empty
            // input as NULL.
            string q = @"select ftvr.VR_ID, ft.FT_NAME, ftvr.VR_MIN, ftvr.VR_MAX
                            from Classif.CL_FACTOR_TYPE_VAL_RANGE ftvr 
                            inner join Classif.CL_FACTOR_TYPE ft on ft.FT_ID = ftvr.FT_ID
                           where ftvr.Status='A' and ftvr.SS_ID = @SS_ID order by ft.FT_NAME";
            return DBEngine.GetDataTable(System.Data.CommandType.Text, q, new string[] { "SS_ID" }, new object[] { SS_ID });
        }

        public static DataSet GetFactorTypes()
        {
            // Has no STATUS filter, so archived factor types are listed too. The left join keeps
            // types that have no unit, with CLU_CODE and CLU_NOTE NULL.
            return DBEngine.ExecQuery(@"select f.FT_ID, f.FT_NAME, f.FT_CODE, f.FT_NOTE,
                            f.FT_VAL_MIN, f.FT_VAL_MAX, f.FT_VAL_INCREMENT, f.FT_VAL_PREC, f.FT_VAL_SCALE,
                            u.CLU_CODE, u.CLU_NOTE 
                            from Classif.CL_FACTOR_TYPE f
                           left outer join Classif.CL_UNIT u on u.CLU_ID = f.CLU_ID                            
                           order by f.FT_NAME");
        }

        /// <summary>
        /// A result of -1 means no such factor type, or FT_VAL_SCALE is NULL or not an integer
        /// (NULL gives "", which TryParse rejects). A failed TryParse sets res to 0, which is why
        /// the method returns -1 explicitly at the end instead of res.
        /// </summary>
        public static int GetFtScale(int ft_id)
        {
            int res = -1;
            string q = "select f.FT_VAL_SCALE from Classif.CL_FACTOR_TYPE f where FT_ID = @FT_ID";
            DataTable dt = DBEngine.GetDataTable(System.Data.CommandType.Text, q, new string[] { "FT_ID" }, new object[] { ft_id });
            if(dt.Rows.Count > 0 && Int32.TryParse(dt.Rows[0][0].ToString(), out res))
                return res;

            return -1;
        }

        //Загрузить подвиды почв ADJ
        public static void LoadSoilSubkindADJ()
        {
            // Setting ConnectionString on this adapter's connection affects only this adapter
            // instance; the rows are loaded into the shared DS table.
            CL_SOILTableAdapters.CL_SOIL_SUBKIND_ADJTableAdapter ad = new CL_SOILTableAdapters.CL_SOIL_SUBKIND_ADJTableAdapter();
            ad.Connection.ConnectionString= DBEngine.connectionString;
            ad.Fill(DS.CL_SOIL_SUBKIND_ADJ);
        }

        //Получить подвиды почв ADJ
        public static DataTable GetSoilSubkindADJ()
        {
            // Returns the shared table itself, not a copy, so edits made by the caller are what
            // SaveSoilSubkindADJ later sends to the database.
            return DS.CL_SOIL_SUBKIND_ADJ;
        }

        public static DataTable GetAdmDistricts()
        {
            // Returns every district, with no status filter and no ordering.
            return DBEngine.GetDataTable(CommandType.Text,
                "SELECT ADM_ID, ADM_NAME FROM Classif.CL_ADM_DISTRICT");
        }

        public static void SaveSoilSubkindADJ()
        {
            CL_SOILTableAdapters.CL_SOIL_SUBKIND_ADJTableAdapter ad = new CL_SOILTableAdapters.CL_SOIL_SUBKIND_ADJTableAdapter();
            ad.Connection.ConnectionString = DBEngine.connectionString;            
            // Update sends the added, changed and deleted rows of the shared table and then
            // accepts those rows' changes, so calling it again right away sends nothing.
            ad.Update(DS.CL_SOIL_SUBKIND_ADJ);
        }

        public static DataTable GetTextures(Byte CLT_TYPE)
        {
            CL_SOILTableAdapters.CL_TEXTURETableAdapter ad = new CL_SOILTableAdapters.CL_TEXTURETableAdapter();
            ad.Connection.ConnectionString = DBEngine.connectionString;
            // CLT_TYPE is passed as is to the adapter query that selects the textures.
            return ad.GetActualData(CLT_TYPE);
        }

        public static DataTable GetTexturePatterns(int CLT_ID)
        {
            CL_SOILTableAdapters.CL_PATTERNTableAdapter ad = new CL_SOILTableAdapters.CL_PATTERNTableAdapter();
            ad.Connection.ConnectionString = DBEngine.connectionString;
            return ad.GetActualData(CLT_ID);
        }
        
        //Получить типы почвенных групп
        public static DataTable GetSoilGroupTypes()
        {
            // Returns the first table of the result, with only active group types ordered by name.
            return DBEngine.ExecQuery("select GT_ID, GT_NAME from Classif.CL_SOIL_GROUP_TYPE where status='A' order by GT_NAME").Tables[0];
        }

        //Получить все данные для выгрузки в XML
        public static DataTable GetAllDataFromSoilClassifier()
        {
            // Returns one flat row per combination of active class, kind, group and subkind,
            // sorted down the hierarchy. The STATUS='A' tests for groups and subkinds sit in the
            // ON clauses of the left joins, so a kind with no active group, or a group with no
            // active subkind, still appears with NULLs in the missing columns. img1, img2 and img3
            // are the texture images of the kind, of the subkind, and of the subkind's
            // CLT_BORE_ID. params comes from ufnGetSubkindParamValues for each subkind.
            string q = @"SELECT Classif.CL_SOIL_CLASS.SC_NAME, Classif.CL_SOIL_KIND.SK_GROUP,
Classif.CL_SOIL_KIND.SK_SUBGROUP1, 
Classif.CL_SOIL_KIND.SK_SUBGROUP2, 
Classif.CL_SOIL_KIND.SK_TYPE1, Classif.CL_SOIL_KIND.SK_TYPE2, 
Classif.CL_SOIL_KIND.SK_KIND, 
(c1.CLT_IMAGE) as img1,
Classif.CL_SOIL_GROUP_TYPE.GT_NAME, Classif.CL_SOIL_SUBKIND.SS_NAME, 
(c2.CLT_IMAGE) as img2, (c3.CLT_IMAGE) as img3, 
(select dbo.ufnGetSubkindParamValues(Classif.CL_SOIL_SUBKIND.SS_ID)) as params
FROM Classif.CL_SOIL_CLASS 
INNER JOIN Classif.CL_SOIL_KIND ON Classif.CL_SOIL_CLASS.SC_ID = Classif.CL_SOIL_KIND.SC_ID 
LEFT OUTER JOIN Classif.CL_SOIL_GROUP ON Classif.CL_SOIL_KIND.SK_ID = Classif.CL_SOIL_GROUP.SK_ID 
	and Classif.CL_SOIL_GROUP.STATUS = 'A'
LEFT OUTER JOIN Classif.CL_SOIL_GROUP_TYPE ON Classif.CL_SOIL_GROUP.GT_ID = Classif.CL_SOIL_GROUP_TYPE.GT_ID 
LEFT OUTER JOIN Classif.CL_SOIL_SUBKIND ON Classif.CL_SOIL_GROUP.SG_ID = Classif.CL_SOIL_SUBKIND.SG_ID 
	and Classif.CL_SOIL_SUBKIND.STATUS = 'A'
LEFT OUTER JOIN Classif.CL_TEXTURE c1 ON Classif.CL_SOIL_KIND.CLT_ID = c1.CLT_ID 
LEFT OUTER JOIN Classif.CL_TEXTURE c2 ON Classif.CL_SOIL_SUBKIND.CLT_ID = c2.CLT_ID 
LEFT OUTER JOIN Classif.CL_TEXTURE c3 ON Classif.CL_SOIL_SUBKIND.CLT_BORE_ID = c3.CLT_ID
where Classif.CL_SOIL_CLASS.STATUS = 'A' and Classif.CL_SOIL_KIND.STATUS = 'A' 
ORDER BY Classif.CL_SOIL_CLASS.SC_NAME, Classif.CL_SOIL_KIND.SK_GROUP, Classif.CL_SOIL_KIND.SK_SUBGROUP1, 
Classif.CL_SOIL_KIND.SK_SUBGROUP2, Classif.CL_SOIL_KIND.SK_TYPE1, Classif.CL_SOIL_KIND.SK_TYPE2, 
Classif.CL_SOIL_KIND.SK_KIND";
            return DBEngine.GetDataTable(System.Data.CommandType.Text, q);
        }

        //Получить индексы устойчивости ГМ
        public static System.Data.DataTable GetGeoIndexes()
        {
            // coalesce(GI_ORDER, 1000) sorts rows without an order value as if they had 1000,
            // after every explicit order below 1000; rows with equal order are sorted by name.
            // GI_COLOR uses the same R;G;B text form as SS_COLOR.
            string q = @"select GI_ID, GI_NAME, GI_NOTE, GI_CODE, GI_CODE_UNI, CLT_ID,
                            cast(GI_COLOR_R as varchar) + ';' + cast(GI_COLOR_G as varchar) + ';' + 
                                   cast(GI_COLOR_B as varchar) as GI_COLOR, GI_ORDER
                            from Classif.CL_GEO_INDEX where status='A'
                            order by coalesce(GI_ORDER, 1000), GI_NAME";
            return DBEngine.GetDataTable(System.Data.CommandType.Text, q);
        }
        /// <summary>
        /// Получить наборы данных для классификатора
        /// </summary>
        public static DataTable GetNetWork()
        {
            // Reads from the database named in the query text rather than the connection's default
            // one, and returns only rows with IS_ACTUAL = 1.
            string q = @"SELECT * from [DRARARO_TOPO_PLANS].[Main].[GBASE_NETWORK] where [IS_ACTUAL] = 1";
            return DBEngine.GetDataTable(System.Data.CommandType.Text, q);            
        }
        /// <summary>
        /// Получить координатные системы
        /// </summary>
        public static DataTable GetCoordsNetWork()
        {
            // Returns only the id and name of coordinate systems with IS_ACTUAL = 1; GetCoordSys
            // returns every column and every row.
            string q = @"SELECT [ID] ,[CS_NAME]  FROM [DRARARO_TOPO_PLANS].[Classif].[CL_COORDSYS] where  [IS_ACTUAL] = 1";
            return DBEngine.GetDataTable(System.Data.CommandType.Text, q);    
        }
        /// <summary>
        /// Сохранить набор данных
        /// </summary>
        public static string SaveNetWork(DataRow dr, bool Exists)
        {
            string q;
            string res;
            // Each field is read as text first; ToString turns DBNull into "", which is then
            // mapped back to DBNull for the numeric columns. Non-empty text must parse as Int32
            // or, for the error fields, as Double in the current culture, or Convert throws before
            // anything is written.
            string CL_CS_ID = dr["CL_CS_ID"].ToString();
            string CLT_ID_ALT = dr["CLT_ID_ALT"].ToString();
            string GN_NAME = dr["GN_NAME"].ToString();
            string GN_TYPE = dr["GN_TYPE"].ToString();
            string GN_KIND = dr["GN_KIND"].ToString();
            string GN_CLASS = dr["GN_CLASS"].ToString();
            string GN_RANK = dr["GN_RANK"].ToString();
            string GN_DENSITY = dr["GN_DENSITY"].ToString();
            string GN_ERROR_XY = dr["GN_ERROR_XY"].ToString();
            string GN_ERROR_H = dr["GN_ERROR_H"].ToString();
            string GN_NOTE = dr["GN_NOTE"].ToString();
            // When Exists is false, the new id comes from Utils.GetNetworkIdForInsert and the SQL
            // text sets IS_ACTUAL to 1. When it is true, the row with dr["ID"] is updated and its
            // IS_ACTUAL is left as it was.
            if (!Exists)
            {
                int newId = Utils.GetNetworkIdForInsert();
                q = @"insert Main.GBASE_NETWORK(ID, CL_CS_ID, CLT_ID_ALT, GN_NAME, GN_TYPE, GN_KIND, GN_CLASS, GN_RANK, GN_DENSITY, GN_ERROR_XY, GN_ERROR_H, GN_NOTE, IS_ACTUAL)
                        values(@ID, @CL_CS_ID, @CLT_ID_ALT, @GN_NAME, @GN_TYPE, @GN_KIND, @GN_CLASS, @GN_RANK, @GN_DENSITY, @GN_ERROR_XY, @GN_ERROR_H, @GN_NOTE, 1)";
                
                    // GN_NAME, GN_DENSITY and GN_NOTE are passed as text without the
                    // empty-to-DBNull mapping used for the other columns.
                    DBEngine.ExecCommand(System.Data.CommandType.Text, q, new string[] { "ID", "CL_CS_ID", "CLT_ID_ALT", "GN_NAME", "GN_TYPE", 
                "GN_KIND", "GN_CLASS", "GN_RANK", "GN_DENSITY", "GN_ERROR_XY", "GN_ERROR_H", "GN_NOTE" },
                    new object[] { newId,
                        string.IsNullOrEmpty(CL_CS_ID) ? DBNull.Value : (object)Convert.ToInt32(CL_CS_ID),
                        string.IsNullOrEmpty(CLT_ID_ALT) ? DBNull.Value : (object)Convert.ToInt32(CLT_ID_ALT),
                        GN_NAME,
                        string.IsNullOrEmpty(GN_TYPE) ? DBNull.Value : (object)Convert.ToInt32(GN_TYPE),
                        string.IsNullOrEmpty(GN_KIND) ? DBNull.Value : (object)Convert.ToInt32(GN_KIND),
                        string.IsNullOrEmpty(GN_CLASS) ? DBNull.Value : (object)Convert.ToInt32(GN_CLASS),
                        string.IsNullOrEmpty(GN_RANK) ? DBNull.Value : (object)Convert.ToInt32(GN_RANK),
                        GN_DENSITY,
                        string.IsNullOrEmpty(GN_ERROR_XY) ? DBNull.Value : (object)Convert.ToDouble(GN_ERROR_XY),
                        string.IsNullOrEmpty(GN_ERROR_H) ? DBNull.Value : (object)Convert.ToDouble(GN_ERROR_H),
                        GN_NOTE });

                    res = newId.ToString();
                
            }
            else
            {
                q = @"update Main.GBASE_NETWORK
                        set CL_CS_ID=@CL_CS_ID, CLT_ID_ALT=@CLT_ID_ALT, GN_NAME=@GN_NAME, GN_TYPE=@GN_TYPE, GN_KIND=@GN_KIND,
                        GN_CLASS=@GN_CLASS, GN_RANK=@GN_RANK, GN_DENSITY=@GN_DENSITY, GN_ERROR_XY=@GN_ERROR_XY, GN_ERROR_H=@GN_ERROR_H, GN_NOTE=@GN_NOTE
                        where ID=@ID";
               
                // The update does not include IS_ACTUAL, so editing a row does not restore one
                // that DeleteNetWork has set to 0. dr["ID"] is returned even if no row matched.
                DBEngine.ExecCommand(System.Data.CommandType.Text, q, new string[] { "ID", "CL_CS_ID", "CLT_ID_ALT", "GN_NAME", "GN_TYPE", 
                "GN_KIND", "GN_CLASS", "GN_RANK", "GN_DENSITY", "GN_ERROR_XY", "GN_ERROR_H", "GN_NOTE" },
                    new object[] { dr["ID"].ToString(),
                        string.IsNullOrEmpty(CL_CS_ID) ? DBNull.Value : (object)Convert.ToInt32(CL_CS_ID),
                        string.IsNullOrEmpty(CLT_ID_ALT) ? DBNull.Value : (object)Convert.ToInt32(CLT_ID_ALT),
                        GN_NAME,
                        string.IsNullOrEmpty(GN_TYPE) ? DBNull.Value : (object)Convert.ToInt32(GN_TYPE),
                        string.IsNullOrEmpty(GN_KIND) ? DBNull.Value : (object)Convert.ToInt32(GN_KIND),
                        string.IsNullOrEmpty(GN_CLASS) ? DBNull.Value : (object)Convert.ToInt32(GN_CLASS),
                        string.IsNullOrEmpty(GN_RANK) ? DBNull.Value : (object)Convert.ToInt32(GN_RANK),
                        GN_DENSITY,
                        string.IsNullOrEmpty(GN_ERROR_XY) ? DBNull.Value : (object)Convert.ToDouble(GN_ERROR_XY),
                        string.IsNullOrEmpty(GN_ERROR_H) ? DBNull.Value : (object)Convert.ToDouble(GN_ERROR_H),
                        GN_NOTE });
                res = dr["ID"].ToString();

            }
            return res;
        }

        /// <summary>
        /// Удаление набора данных
        /// </summary>
        public static bool DeleteNetWork(string ID)
        {
            // A null or empty id returns false without touching the database. Otherwise the row is
            // hidden by setting IS_ACTUAL to 0, and the result is true when at least one row
            // changed.
            if (string.IsNullOrEmpty(ID))
                return false;

            return DBEngine.ExecCommand(CommandType.Text, "update Main.GBASE_NETWORK set IS_ACTUAL = 0   where ID = @ID",
                new string[] { "ID" }, new object[] { ID }) > 0;
        }
        /// <summary>
        /// Получить условные знаки
        /// </summary>
        public static DataTable GetUslov()
        {            
            // Returns only symbols with STATUS 'A'; DeleteUslov removes rows outright instead of
            // archiving them.
            string q = @"SELECT * from Classif.CL_USLOV where [STATUS] = 'A'";
            return DBEngine.GetDataTable(System.Data.CommandType.Text, q);            
        }
        public static DataTable GetUslovColor()
        {            
            // Returns every colour row, with no status filter.
            string q = @"SELECT ID, CLT_CLASS_RANK, CLT_NETWORK_TYPE, COLOR from Classif.CL_USLOV_COLOR";
            return DBEngine.GetDataTable(System.Data.CommandType.Text, q);            
        }
        //Получить немодифицированные классификаторы почв
        public static DataTable GetAllSoilKinds()
        {
            // Unlike GetAllDataFromSoilClassifier, this has no STATUS filter, so archived kinds
            // and classes are listed too. SK_COLOR is the R;G;B text of the texture's CLT_BL_*
            // columns and is NULL for a kind without a texture.
            string q = @"SELECT k.SK_ID, k.SK_GROUP, k.SK_SUBGROUP1, k.SK_SUBGROUP2, k.SK_TYPE1, 
k.SK_TYPE2, k.SK_KIND, t.CLT_IMAGE, c.SC_ID, c.SC_NAME, t.CLT_NAME, k.CLT_ID, 
CAST(t.CLT_BL_R AS varchar) + ';' + CAST(t.CLT_BL_G AS varchar) + ';' + CAST(t.CLT_BL_B AS varchar) AS SK_COLOR
FROM Classif.CL_SOIL_KIND AS k INNER JOIN Classif.CL_SOIL_CLASS AS c ON k.SC_ID = c.SC_ID LEFT OUTER JOIN
Classif.CL_TEXTURE AS t ON t.CLT_ID = k.CLT_ID
ORDER BY c.SC_NAME, k.SK_GROUP, k.SK_SUBGROUP1, k.SK_TYPE1, k.SK_TYPE2, k.SK_KIND";
            return DBEngine.GetDataTable(System.Data.CommandType.Text, q);            
        }

        //Обновить диапазон значений фактора
        public static void UpdateFactorTypeValRange(string VR_ID, string VR_MIN, string VR_MAX)
        {
            // Empty text is stored as NULL. Other text has commas replaced by points and is sent
            // as a string, so "1,5" arrives as "1.5", and converting it to the column type is left
            // to the database. A vr_id that matches nothing changes nothing, and the method
            // reports nothing either way.
            DBEngine.ExecCommand(CommandType.Text, @"update Classif.CL_factor_type_val_range set vr_min=@VR_MIN, vr_max=@VR_MAX where vr_id = @VR_ID",
                new string[] { "VR_ID", "VR_MIN", "VR_MAX" },
                new object[] { VR_ID, VR_MIN.Length > 0 ? (object)VR_MIN.Replace(',', '.') : DBNull.Value,
                    VR_MAX.Length > 0 ? (object)VR_MAX.Replace(',', '.') : DBNull.Value });
        }

        //Обновить закономерности текстур
        public static void UpdateTexturePatterns(int CLT_ID, string Patterns)
        {
            // Replaces all pattern links of one texture. Every link row for CLT_ID is deleted,
            // then a single insert ... select adds one row per non-blank, comma-separated pattern
            // name, each looked up in CL_PATTERN. CLT_ID is an int, so concatenating it into the
            // SQL yields only digits.
            string clid = CLT_ID.ToString();
            string delQ = "delete from Classif.CL_TEXTURE_PATTERN where CLT_ID =" + clid;

            List<string> p = Patterns.Split(',').ToList<string>();
            StringBuilder sb = new StringBuilder("insert Classif.CL_TEXTURE_PATTERN(CLP_ID, CLT_ID)");
            List<string> names = new List<string>();
            List<object> values = new List<object>();
            int lastSelectEnd = 0;
            foreach (string s in p)
            {
                if (s.Trim().Length == 0)
                    continue;
                // Each kept pattern gets its own parameter, @CLP_PATTERN0, @CLP_PATTERN1 and so
                // on, numbered by the kept entries, so skipped blanks leave no gap in the
                // numbering.
                string name = "CLP_PATTERN" + names.Count;
                names.Add(name);
                values.Add(s.Trim());
                // Example: Patterns "sand, ,clay" for texture 5 builds "select (select top 1
                // CLP_ID ... =@CLP_PATTERN0),5 union all select (...=@CLP_PATTERN1),5" with the
                // values "sand" and "clay". A name that has no CL_PATTERN row gives NULL as that
                // row's CLP_ID.
                sb.AppendLine(" select (select top 1 CLP_ID from Classif.CL_PATTERN where CLP_PATTERN =@" + name + ")," + clid);
                // lastSelectEnd records the length before the trailing "union all", so the final
                // one can be cut off after the loop. It stays 0 when no pattern was kept.
                lastSelectEnd = sb.Length;
                sb.AppendLine(" union all ");
            }
            
            //если есть текстуры чтобы залить
            if(lastSelectEnd > 0)
                sb.Remove(lastSelectEnd, sb.Length - lastSelectEnd);

            // The delete runs even when no pattern was kept, so an empty or blank Patterns string
            // removes every link of the texture. The delete and the insert are separate calls.
            DBEngine.ExecCommand(delQ);
            if (lastSelectEnd > 0)
                DBEngine.ExecCommand(CommandType.Text, sb.ToString(), names.ToArray(), values.ToArray());
        }
        //Удаление текстуры
        public static bool DeleteTexture(int CLT_ID)
        {
            // Archives by setting STATUS to 'H' only, with no archive date or login, unlike the
            // other soft deletes here, and returns true whatever ExecCommand reports.
            DBEngine.ExecCommand("update Classif.CL_TEXTURE set status='H' where CLT_ID =" + CLT_ID);
            return true;
        }

        //Проверка существования связей для [CL_FACTOR_TYPE_VAL_RANGE]
        public static bool ExistsFactor_Type_Val_Range(string FT_ID, string SG_ID)
        {
            // True when any range row for this factor, in any subkind of the group and of any
            // status, has a non-zero minimum or maximum. Example: vr_min NULL with vr_max 0 does
            // not count, while vr_min 0 with vr_max 3 does. count(1) always returns exactly one
            // row.
            bool res = true;
            if (DBEngine.GetDataTable(CommandType.Text, @"select count(1) from  classif.cl_factor_type_val_range r
                        inner join classif.cl_soil_subkind s on r.ss_id = s.ss_id
                        where (coalesce(r.vr_min,0)<>0 or coalesce(r.vr_max,0)<>0)
                          and r.ft_id = @FT_ID and s.sg_id = @SG_ID",
                        new string[] { "FT_ID", "SG_ID" }, new object[] { FT_ID, SG_ID }).Rows[0][0].ToString() == "0")
            {
                res = false;
            }

            return res;
        }

        //Удаление CL_SOIL_GROUP_FACTOR
        public static bool DeleteSoilGroupFactor(string FT_ID, string SG_ID)
        {
            // First archives the group-factor link, then runs uspDeleteFactorTypeVals4SoilGroup.
            // Its arguments are positional in the EXEC text, SG_ID first, so the order in the SQL
            // string decides the binding. Only the second command's count decides the result.
            DBEngine.ExecCommand(CommandType.Text, "update classif.cl_soil_group_factor set status='H', date_arch=GetDate(), archiver=original_login()  where ft_id = @FT_ID and sg_id=@SG_ID",
                new string[] { "FT_ID", "SG_ID" }, new object[] { FT_ID, SG_ID });
            return DBEngine.ExecCommand(CommandType.Text, "uspDeleteFactorTypeVals4SoilGroup @SG_ID,@FT_ID",
                new string[] { "SG_ID", "FT_ID" }, new object[] { SG_ID, FT_ID }) > 0;
        }

        //Удаление Индекса ГМ (gi)
        public static bool DeleteGeoIndex(string GI_ID)
        {
            // Soft delete with the archive date and login; the result is true when at least one
            // row changed.
            return DBEngine.ExecCommand(CommandType.Text, "update classif.cl_geo_index set status='H', date_arch=GetDate(), archiver=original_login()  where gi_id = @GI_ID",
                new string[] { "GI_ID" }, new object[] { GI_ID }) > 0;
        }

        //Удаление Условного знака
        public static bool DeleteUslov(string CL_USL_ID)
        {
            // A hard delete, so the row cannot be restored by resetting its STATUS.
            return DBEngine.ExecCommand(CommandType.Text, "delete from classif.cl_uslov where cl_usl_id = @CL_USL_ID",
                new string[] { "CL_USL_ID" }, new object[] { CL_USL_ID }) > 0;
        }

        //Удаление Подвида почв
        public static bool DeleteSoilSubkind(string SS_ID)
        {
            // Returns false while the subkind still has any active value range; archived ranges do
            // not block the delete. Otherwise the subkind is archived, and the result is true when
            // a row changed.
            if (DBEngine.GetDataTable(CommandType.Text, "select count(1) from  classif.cl_factor_type_val_range where status='A' and ss_id = @SS_ID",
                new string[] { "SS_ID" }, new object[] { SS_ID }).Rows[0][0].ToString() != "0")
                return false;

            return DBEngine.ExecCommand(CommandType.Text, "update classif.cl_soil_subkind set status='H', date_arch=GetDate(), archiver=original_login()  where ss_id = @SS_ID",
                new string[] { "SS_ID" }, new object[] { SS_ID }) > 0;
        }

        //Удаление Почвенной группы
        public static bool DeleteSoilGroup(string SG_ID)
        {
            // Returns false while the group has active subkinds. With DeleteSoilSubkind and
            // Delete_Soil_Kind this makes deletions go bottom-up: ranges, then subkinds, then
            // groups, then the kind. Note that Delete_Soil_Kind counts groups of any status,
            // archived ones included.
            if (DBEngine.GetDataTable(CommandType.Text, "select count(1) from  classif.cl_soil_subkind where status='A' and sg_id = @SG_ID",
                new string[] { "SG_ID" }, new object[] { SG_ID }).Rows[0][0].ToString() != "0")
                return false;

            return DBEngine.ExecCommand(CommandType.Text, "update classif.cl_soil_group set status='H', date_arch=GetDate(), archiver=original_login()  where sg_id = @SG_ID",
                new string[] { "SG_ID" }, new object[] { SG_ID }) > 0;
        }

        //Сохранение Подвида почв
        public static string SaveSoilSubkind(string SS_ID, string SS_NAME, string CLT_ID, string CLT_BORE_ID, string SG_ID,
            string COLOR_R, string COLOR_G, string COLOR_B, string SS_ENABLE, string SS_DESCR)
        {

            string res;
            // Both branches share the names and values arrays, which are paired index by index.
            // Empty CLT_ID, CLT_BORE_ID or colour parts become NULL, and a null SS_NAME or
            // SS_DESCR becomes "". SS_ENABLE is 0 only for the text "false" in any letter case, so
            // "", "0" or "no" all give 1.
            object[] values = new object[] { CLT_ID.Length == 0 ? DBNull.Value : (object)CLT_ID,
                                    SG_ID, SS_NAME ?? "",
                                    COLOR_R.Length == 0 ? DBNull.Value : (object)COLOR_R,
                                    COLOR_G.Length == 0 ? DBNull.Value : (object)COLOR_G,
                                    COLOR_B.Length == 0 ? DBNull.Value : (object)COLOR_B,
                                    CLT_BORE_ID.Length == 0 ? DBNull.Value : (object)CLT_BORE_ID,
                                    SS_ENABLE.ToLower() == "false" ? 0 : 1,
                                    SS_DESCR ?? "",
                                    SS_ID };
            string[] names = new string[] { "CLT_ID", "SG_ID", "SS_NAME", "SS_FC_R", "SS_FC_G", "SS_FC_B", "CLT_BORE_ID", "SS_ENABLE", "SS_DESCR", "SS_ID" };
            // Only the exact text "0" means a new subkind; an empty SS_ID goes to the update
            // branch. The insert text does not use @SS_ID, although it is passed.
            if (SS_ID == "0")
            {
                // The new id is read with SCOPE_IDENTITY in the same batch, as in SaveTermin.
                res = DBEngine.GetDataTable(CommandType.Text, @"insert Classif.CL_SOIL_SUBKIND
                                    (CLT_ID,SG_ID,SS_NAME, SS_FC_R, SS_FC_G, SS_FC_B, CLT_BORE_ID,SS_ENABLE, SS_DESCR)
                                    values(@CLT_ID,@SG_ID,@SS_NAME,@SS_FC_R,@SS_FC_G,@SS_FC_B, @CLT_BORE_ID, @SS_ENABLE, @SS_DESCR); select SCOPE_IDENTITY()",
                                    names, values).Rows[0][0].ToString();
            }
            else
            {
                DBEngine.ExecCommand(CommandType.Text, @"update Classif.CL_SOIL_SUBKIND set SS_NAME=@SS_NAME, CLT_ID=@CLT_ID, 
                                    SS_FC_R=@SS_FC_R, SS_FC_G=@SS_FC_G, SS_FC_B=@SS_FC_B, CLT_BORE_ID=@CLT_BORE_ID,
                                    SS_ENABLE=@SS_ENABLE, SS_DESCR=@SS_DESCR where SS_ID=@SS_ID",
                        names, values);

                // Returns SS_ID as passed, whether or not the update matched a row.
                res = SS_ID;
            }

            return res;
        }
        /// <summary>
        /// Сохранить типы почв почвообразующих пород
        /// </summary>
        public static string SaveSoilGroupType(string GT_ID, string GT_NAME)
        {
            // A null or empty GT_ID inserts the row and returns the id read back through
            // DBEngine.GetCurrentIdentity for the table; any other value updates that row and
            // returns GT_ID. Unlike SaveTermin, the insert and the id lookup are separate calls.
            if (string.IsNullOrEmpty(GT_ID))
            {
                string q = "insert Classif.CL_SOIL_GROUP_TYPE(GT_NAME) values(@GT_NAME)";
                DBEngine.ExecCommand(System.Data.CommandType.Text, q,
                        new string[] { "GT_NAME" },
                        new object[] { GT_NAME });

                return DBEngine.GetCurrentIdentity("Classif.CL_SOIL_GROUP_TYPE");
            }

            string u = "update Classif.CL_SOIL_GROUP_TYPE set GT_NAME=@GT_NAME where GT_ID=@GT_ID";
            DBEngine.ExecCommand(System.Data.CommandType.Text, u,
                    new string[] { "GT_ID", "GT_NAME" },
                    new object[] { GT_ID, GT_NAME });

            return GT_ID;
        }
        //Сохранить почвенный фактор
        public static void SaveSoilGroupFactor(string SG_ID, string FT_ID, string New_FT_ID)
        {
            // Moves the group's link from FT_ID to New_FT_ID in place; this statement does not
            // touch the value ranges attached to either factor.
            DBEngine.ExecCommand(CommandType.Text, @"update Classif.CL_SOIL_GROUP_FACTOR set FT_ID=@New_FT_ID where SG_ID=@SG_ID and FT_ID=@FT_ID",
                new string[] { "New_FT_ID", "SG_ID", "FT_ID" }, new object[] { New_FT_ID, SG_ID, FT_ID });
        }
        //Сохранить почвенную группу
        public static void SaveSoilGroup(string SG_ID, string GT_ID)
        {
            // Changes only the group type of an existing group; a SG_ID that matches no row
            // changes nothing.
            DBEngine.ExecCommand(CommandType.Text, @"update Classif.CL_SOIL_GROUP set GT_ID=@GT_ID where SG_ID=@SG_ID",
                new string[] { "GT_ID", "SG_ID" }, new object[] { GT_ID, SG_ID });
        }

        //Новый Подвид почв
        public static string NewSoilSubkindValRanges(string SS_ID, string SG_ID)
        {
            // Creates the value-range rows for a subkind through the procedure, with positional
            // arguments SS_ID then SG_ID. The method always returns "0".
            DBEngine.ExecCommand(CommandType.Text, @"uspInsertFactorTypeVals4SoilSubkind @SS_ID,@SG_ID",
                new string[] { "SS_ID", "SG_ID" }, new object[] { SS_ID, SG_ID });
            return "0";
        }

        //Новый Почвенный фактор CL_SOIL_GROUP_FACTOR
        public static string NewSoilGroupFactor(string SG_ID, string FT_ID)
        {
            // Inserts the group-factor link. The check below relies on ExecCommand leaving the
            // insert's failure in DBEngine.LastException rather than throwing. When that exception
            // carries this error code, the existing link for the pair is set back to STATUS 'A'.
            // Either way uspInsertFactorTypeVals4SoilGroup runs afterwards, and the method returns
            // "0".
            DBEngine.ExecCommand(CommandType.Text, @"insert Classif.CL_SOIL_GROUP_FACTOR(SG_ID, FT_ID) values(@SG_ID,@FT_ID)",
                new string[] { "SG_ID", "FT_ID" }, new object[] { SG_ID, FT_ID });
            if (DBEngine.LastException != null && DBEngine.LastException.ErrorCode == -2146232060)
            {
                DBEngine.ExecCommand(CommandType.Text, @"update Classif.CL_SOIL_GROUP_FACTOR set status='A' where SG_ID=@SG_ID and FT_ID=@FT_ID",
                    new string[] { "SG_ID", "FT_ID" }, new object[] { SG_ID, FT_ID });
            }

            DBEngine.ExecCommand(CommandType.Text, @"uspInsertFactorTypeVals4SoilGroup @SG_ID,@FT_ID",
                new string[] { "SG_ID", "FT_ID" }, new object[] { SG_ID, FT_ID });
            return "0";
        }

        //Новая Почвенная группа
        public static string NewSoilGroup(string GT_ID, string SK_ID)
        {
            // The id of the new group is read back with a separate call to
            // DBEngine.GetCurrentIdentity for the table.
            DBEngine.ExecCommand(CommandType.Text, @"insert Classif.CL_SOIL_GROUP(GT_ID, SK_ID) values(@GT_ID,@SK_ID)",
                new string[] { "GT_ID", "SK_ID" }, new object[] { GT_ID, SK_ID });
            return DBEngine.GetCurrentIdentity("Classif.CL_SOIL_GROUP");
        }
        /// <summary>
        /// Сохранение индекса ГМ
        /// </summary>
        public static string SaveGeoIndex(string GI_ID, string GI_NAME, string GI_CODE, string GI_CODE_UNI, string GI_NOTE,
            string GI_COLOR_R, string GI_COLOR_G, string GI_COLOR_B, string CLT_ID, string GI_ORDER)
        {
            string q;
            string res;
            
            // A null or empty GI_ID inserts the row, and the new id is read back with
            // GetCurrentIdentity; otherwise the row with that GI_ID is updated. Colour parts,
            // CLT_ID and GI_ORDER must be empty or integers, because Convert.ToInt32 throws on
            // other text before any SQL runs, and empty values become NULL.
            if (string.IsNullOrEmpty(GI_ID))
            {
                q = @"insert Classif.CL_GEO_INDEX(GI_NAME,GI_CODE,GI_CODE_UNI,GI_NOTE,GI_COLOR_R,GI_COLOR_G,GI_COLOR_B,CLT_ID,GI_ORDER)
                        values(@GI_NAME,@GI_CODE,@GI_CODE_UNI,@GI_NOTE,@GI_COLOR_R,@GI_COLOR_G,@GI_COLOR_B,@CLT_ID,@GI_ORDER)";
                DBEngine.ExecCommand(CommandType.Text, q, 
                    new string[] { "GI_NAME", "GI_CODE", "GI_CODE_UNI", "GI_NOTE", "GI_COLOR_R", "GI_COLOR_G", "GI_COLOR_B",
                    "CLT_ID", "GI_ORDER" },
                    new object[] { GI_NAME, GI_CODE, GI_CODE_UNI, GI_NOTE, GI_COLOR_R.Length == 0 ? DBNull.Value : (object)Convert.ToInt32(GI_COLOR_R),
                    GI_COLOR_G.Length == 0 ? DBNull.Value : (object)Convert.ToInt32(GI_COLOR_G),
                    GI_COLOR_B.Length == 0 ? DBNull.Value : (object)Convert.ToInt32(GI_COLOR_B),
                    string.IsNullOrEmpty(CLT_ID) ? DBNull.Value : (object)Convert.ToInt32(CLT_ID),
                    string.IsNullOrEmpty(GI_ORDER) ? DBNull.Value : (object)Convert.ToInt32(GI_ORDER) });

                res = DBEngine.GetCurrentIdentity("Classif.CL_GEO_INDEX");
            }
            else
            {
                q = @"update Classif.CL_GEO_INDEX 
                set GI_NAME=@GI_NAME,GI_CODE=@GI_CODE,GI_CODE_UNI=@GI_CODE_UNI,GI_NOTE=@GI_NOTE,
                GI_COLOR_R=@GI_COLOR_R,GI_COLOR_G=@GI_COLOR_G,GI_COLOR_B=@GI_COLOR_B,
                CLT_ID=@CLT_ID,GI_ORDER=@GI_ORDER where GI_ID=@GI_ID";
                DBEngine.ExecCommand(CommandType.Text, q,
                    new string[] { "GI_ID", "GI_NAME", "GI_CODE", "GI_CODE_UNI", "GI_NOTE", "GI_COLOR_R", "GI_COLOR_G", "GI_COLOR_B",
                    "CLT_ID","GI_ORDER" },
        new object[] { Convert.ToInt32(GI_ID), GI_NAME, GI_CODE, GI_CODE_UNI, GI_NOTE, GI_COLOR_R.Length == 0 ? DBNull.Value : (object)Convert.ToInt32(GI_COLOR_R),
                    GI_COLOR_G.Length == 0 ? DBNull.Value : (object)Convert.ToInt32(GI_COLOR_G),
                    GI_COLOR_B.Length == 0 ? DBNull.Value : (object)Convert.ToInt32(GI_COLOR_B),
                    string.IsNullOrEmpty(CLT_ID) ? DBNull.Value : (object)Convert.ToInt32(CLT_ID),
                    string.IsNullOrEmpty(GI_ORDER) ? DBNull.Value : (object)Convert.ToInt32(GI_ORDER) });
                res = GI_ID;
            }
            return res;
        }

        /// <summary>
        /// CL_USL_ID always comes from the caller and is never generated here, and an empty id
        /// returns "" without writing anything. Exists selects an insert, which records the
        /// creation date and login, or an update, which records the modification date and login.
        /// The update sets CL_USL_ID to the same value, so this method cannot change the key.
        /// </summary>
        public static string SaveUslov(string CL_USL_ID, DataRow MARK, bool Exists)
        { string q;
            string CENTER_TYPE = MARK["CENTER_TYPE"].ToString();
            string MARK_TYPE = MARK["MARK_TYPE"].ToString();
            string STATUS = MARK["STATUS"].ToString();
            string CL_USL_NAME = MARK["CL_USL_NAME"].ToString();
            string NAME = MARK["NAME"].ToString();
            if (CL_USL_ID.Length == 0)
                return "";

            // Convert.ToInt32 throws on an id that is not a number before anything is written. The
            // other fields are passed as text, with DBNull already turned into "" by ToString.
            object[] p = new object[] { Convert.ToInt32(CL_USL_ID), CENTER_TYPE, MARK_TYPE, STATUS, CL_USL_NAME, NAME};
            
            if (!Exists)
            {
                q = @"insert Classif.CL_USLOV(CL_USL_ID,CENTER_TYPE,MARK_TYPE,STATUS,DATE_CR,CREATOR, CL_USL_NAME, NAME)
                        values(@CL_USL_ID,@CENTER_TYPE,@MARK_TYPE,@STATUS,GetDate(),original_login(), @CL_USL_NAME, @NAME)";
                DBEngine.ExecCommand(System.Data.CommandType.Text, q,
                    new string[] { "CL_USL_ID", "CENTER_TYPE", "MARK_TYPE", "STATUS", "CL_USL_NAME", "NAME" }, p);
            }
            else
            {
                q = @"update Classif.CL_USLOV
                        set CL_USL_ID=@CL_USL_ID,CENTER_TYPE=@CENTER_TYPE,MARK_TYPE=@MARK_TYPE,STATUS=@STATUS,DATE_MODIF=GetDate(),MODIFIER=original_login(), CL_USL_NAME=@CL_USL_NAME,NAME=@NAME
                        where CL_USL_ID=@CL_USL_ID";
            
                DBEngine.ExecCommand(System.Data.CommandType.Text, q,
                    new string[] { "CL_USL_ID", "CENTER_TYPE", "MARK_TYPE", "STATUS", "CL_USL_NAME", "NAME" }, p);
            }
            // After an insert as after an update, the CL_USL_ID that was passed in is returned.
            return CL_USL_ID;
        }

        //Получить termins
        public static System.Data.DataTable GetAllTermins(string CL_ID)
        {
            // STATUS != 'H' keeps every term that is not archived, whatever its other status,
            // whereas GetTerminsForClassifier keeps only STATUS 'A'.
            string q = @"select CLT_ID, CLT_NAME from Classif.CL_TERMIN where cl_id = @CL_ID and STATUS != 'H'
						order by CLT_NAME";
            return DBEngine.GetDataTable(CommandType.Text, q, new string[] {"CL_ID"}, new object[] {CL_ID});
        }

        //Получить termins
        public static System.Data.DataTable GetAllTerminsExceptOld(string CL_ID, string CLT_ID)
        {
            // Same list as GetAllTermins, without the term CLT_ID.
            string q = @"select CLT_ID, CLT_NAME from Classif.CL_TERMIN where cl_id = @CL_ID and STATUS != 'H' and CLT_ID != @CLT_ID
						order by CLT_NAME";
            return DBEngine.GetDataTable(CommandType.Text, q, new string[] { "CL_ID", "CLT_ID" }, new object[] { CL_ID, CLT_ID });
        }

        //Заменить использование термина в сопутствующих классификаторах
        public static void RenameTermin(string OldCltId, string NewCltId, bool deleteOld)
        {
            // deleteOld is sent as 1 or 0. The arguments are positional in the EXEC text, in the
            // order old id, new id, flag.
            int delOld = deleteOld ? 1 : 0;
            DBEngine.ExecCommand(CommandType.Text, "uspRenameTermin @OldCltId,@NewCltId,@DeleteOld",
                new string[] { "OldCltId", "NewCltId", "DeleteOld" }, new object[] { OldCltId, NewCltId, delOld });
        }

        //Проверить возможность переименования Adj подвида
        public static bool CheckBeforeRenameAdj(string OldAdjId, string NewAdjId)
        {
            // True only when the scalar function returns exactly 1. A NULL result makes
            // Convert.ToInt32 throw an InvalidCastException instead of returning false.
            string q = "SELECT dbo.ufnCheckBeforeRenameAdj (@inOldAdjId, @inNewAdjId)";
            return Convert.ToInt32(DBEngine.GetDataTable(CommandType.Text, q, new string[] {"inOldAdjId", "inNewAdjId"},
                    new object[] {OldAdjId, NewAdjId}).Rows[0][0]) == 1;
        }

        //Заменить Adj подвид
        public static void RenameAdj(string OldAdjId, string NewAdjId, bool deleteOld)
        {
            int delOld = deleteOld ? 1 : 0;
            // Unlike RenameTermin, this runs as CommandType.StoredProcedure, so the parameters are
            // bound by name, and the names in the array must match the procedure's parameter
            // names.
            string sp = "uspRenameAdj";
            DBEngine.ExecCommand(CommandType.StoredProcedure, sp
                , new string[] { "inOldAdjId", "inNewAdjId", "inDeleteOld" }, new object[] { OldAdjId, NewAdjId, delOld });                        
        }

        //Получить структуру по ИД классификатора
        public static string GetStructFromClType(string clId)
        {
            // Returns null when the classifier id is unknown or archived; a NULL CL_STRUCT gives
            // "" because DBNull.ToString() is empty.
            string q = "select CL_STRUCT from Classif.CL_TYPE where cl_id = @CL_ID and STATUS != 'H'";
            DataTable d = DBEngine.GetDataTable(CommandType.Text, q, new string[] { "CL_ID" }, new object[] { clId } );
            if(d.Rows.Count>0)
                return d.Rows[0][0].ToString();
            return null;
        }

        //Получить структуру справочника Организаций
        public static string GetOrgStructFromClType()
        {
            // Same lookup as GetStructFromClType for classifier 1, but without the STATUS test.
            DataTable d = DBEngine.GetDataTable("select CL_STRUCT from Classif.CL_TYPE where cl_id = 1");
            if (d.Rows.Count > 0)
                return d.Rows[0][0].ToString();
            return null;
        }

        public static DataTable GetSandValues()
        {
            // Returns every row unfiltered. Save_Sand_Values writes back the same six value
            // columns.
            return DBEngine.ExecQuery(@"SELECT [SV_ID]
						  ,[SANDS]
						  ,[VAL_NOTATION]
						  ,[VAL_045]
						  ,[VAL_055]
						  ,[VAL_065]
						  ,[VAL_075]
					  FROM [Classif].[CL_SAND_VALUES]").Tables[0];
        }
		public static DataTable GetNelSoilValues()
        {
            // Returns every row of CL_NEL_SOIL_VALUES unfiltered. Save_Nel_Soil_Values writes the
            // same columns, identified by NSV_ID.
            return DBEngine.ExecQuery(@"SELECT [NSV_ID]
							,[SOIL_NAME]
							,[IL_VAL_RANGE]
							,[VAL_NOTATION]
							,[VAL_045]
							,[VAL_055]
							,[VAL_065]
							,[VAL_075]
							,[VAL_085]
							,[VAL_095]
							,[VAL_105]
						FROM [Classif].[CL_NEL_SOIL_VALUES]").Tables[0];
        }
		
		public static DataTable GetNelSoilDefValues()
        {
            // Returns every row of CL_NEL_SOIL_DEF_VALUES unfiltered. Save_Nel_Soil_Def_Values
            // writes the same columns, identified by NSV_DEF_ID.
            return DBEngine.ExecQuery(@"SELECT [NSV_DEF_ID]
						  ,[SOIL_AGE]
						  ,[SOIL_ORIGIN]
						  ,[SOIL_NAME]
						  ,[IL_VAL_RANGE]
						  ,[VAL_035]
						  ,[VAL_045]
						  ,[VAL_055]
						  ,[VAL_065]
						  ,[VAL_075]
						  ,[VAL_085]
						  ,[VAL_095]
						  ,[VAL_105]
						  ,[VAL_12]
						  ,[VAL_14]
						  ,[VAL_16]
					  FROM [Classif].[CL_NEL_SOIL_DEF_VALUES]").Tables[0];
        }
		
		 //Удалить значения песков
        public static bool Delete_Sand_Values(string SV_ID)
        {
            // A hard delete. Returns false when no row has this id; otherwise true when the delete
            // removed at least one row. The existence check and the delete are two separate
            // commands.
            if (DBEngine.GetDataTable(CommandType.Text, "select count(*) from  classif.cl_sand_values where sv_id = @SV_ID",
                new string[] { "SV_ID" }, new object[] { SV_ID }).Rows[0][0].ToString() == "0")
                return false;

            return DBEngine.ExecCommand(CommandType.Text, "delete from classif.cl_sand_values where sv_id = @SV_ID",
                new string[] { "SV_ID" }, new object[] { SV_ID }) > 0;
        }

        //Удалить значения нелитогенных грунтов
        public static bool Delete_Nel_Soil_Values(string NSV_ID)
        {
            // Same check-then-delete pattern as Delete_Sand_Values, on CL_NEL_SOIL_VALUES.
            if (DBEngine.GetDataTable(CommandType.Text, "select count(*) from  classif.cl_nel_soil_values where nsv_id = @NSV_ID",
                new string[] { "NSV_ID" }, new object[] { NSV_ID }).Rows[0][0].ToString() == "0")
                return false;

            return DBEngine.ExecCommand(CommandType.Text, "delete from classif.cl_nel_soil_values where nsv_id = @NSV_ID",
                new string[] { "NSV_ID" }, new object[] { NSV_ID }) > 0;
        }
		
		//Удалить значения нелитогенных грунтов - значения по умолчанию
        public static bool Delete_Nel_Soil_Def_Values(string NSV_DEF_ID)
        {
            // Same check-then-delete pattern, on CL_NEL_SOIL_DEF_VALUES.
            if (DBEngine.GetDataTable(CommandType.Text, "select count(*) from  classif.cl_nel_soil_def_values where nsv_def_id = @NSV_DEF_ID",
                new string[] { "NSV_DEF_ID" }, new object[] { NSV_DEF_ID }).Rows[0][0].ToString() == "0")
                return false;

            return DBEngine.ExecCommand(CommandType.Text, "delete from classif.cl_nel_soil_def_values where nsv_def_id = @NSV_DEF_ID",
                new string[] { "NSV_DEF_ID" }, new object[] { NSV_DEF_ID }) > 0;
        }

        //Сохранить значения песков
        public static bool Save_Sand_Values(DataRow dr, bool isNew)
        {
            string q;
            // The row's values are passed as they are, so DBNull stays NULL and typed values keep
            // their types. isNew true inserts a row and lets the table supply SV_ID; false updates
            // the row whose SV_ID is in dr. The result is true when ExecCommand reports at least
            // one affected row.
            if (isNew)
            {
                q = @"INSERT INTO [Classif].[CL_SAND_VALUES]
						([SANDS],[VAL_NOTATION],[VAL_045],[VAL_055],[VAL_065],[VAL_075])
						VALUES(@SANDS,@VAL_NOTATION,@VAL_045,@VAL_055,@VAL_065,@VAL_075)";
                return DBEngine.ExecCommand(System.Data.CommandType.Text, q,
                        new string[] { "SANDS", "VAL_NOTATION", "VAL_045", "VAL_055", "VAL_065", "VAL_075" },
                        new object[] { dr["SANDS"], dr["VAL_NOTATION"], dr["VAL_045"],
                        dr["VAL_055"], dr["VAL_065"], dr["VAL_075"] }) > 0;
            }

            q = @"UPDATE [Classif].[CL_SAND_VALUES]
							SET [SANDS] = @SANDS,[VAL_NOTATION] = @VAL_NOTATION,[VAL_045] = @VAL_045,[VAL_055] = @VAL_055,
								[VAL_065] = @VAL_065,[VAL_075] = @VAL_075
							WHERE [SV_ID] = @SV_ID";
            return DBEngine.ExecCommand(System.Data.CommandType.Text, q,
                new string[] { "SANDS", "VAL_NOTATION", "VAL_045", "VAL_055", "VAL_065", "VAL_075", "SV_ID" },
                new object[] { dr["SANDS"], dr["VAL_NOTATION"], dr["VAL_045"],
                        dr["VAL_055"], dr["VAL_065"], dr["VAL_075"], dr["SV_ID"] }) > 0;

        }

        //Сохранить значения нелитогенных грунтов
        public static bool Save_Nel_Soil_Values(DataRow dr, bool isNew)
        {
            string q;
            // Same insert-or-update pattern as Save_Sand_Values, with NSV_ID identifying the row
            // on update and not written on insert.
            if (isNew)
            {
                q = @"INSERT INTO [Classif].[CL_NEL_SOIL_VALUES]
						([SOIL_NAME],[IL_VAL_RANGE],[VAL_NOTATION],[VAL_045],[VAL_055],[VAL_065],[VAL_075],[VAL_085],[VAL_095],[VAL_105])
						VALUES(@SOIL_NAME,@IL_VAL_RANGE,@VAL_NOTATION,@VAL_045,@VAL_055,@VAL_065,@VAL_075,@VAL_085,@VAL_095,@VAL_105)";
                return DBEngine.ExecCommand(System.Data.CommandType.Text, q,
                        new string[] { "SOIL_NAME", "IL_VAL_RANGE", "VAL_NOTATION", "VAL_045", "VAL_055", "VAL_065", "VAL_075", "VAL_085", "VAL_095", "VAL_105" },
                        new object[] { dr["SOIL_NAME"], dr["IL_VAL_RANGE"], dr["VAL_NOTATION"], dr["VAL_045"],
                        dr["VAL_055"], dr["VAL_065"], dr["VAL_075"], dr["VAL_085"], dr["VAL_095"], dr["VAL_105"] }) > 0;
            }

            q = @"UPDATE [Classif].[CL_NEL_SOIL_VALUES]
							SET [SOIL_NAME] = @SOIL_NAME,[IL_VAL_RANGE] = @IL_VAL_RANGE,[VAL_NOTATION] = @VAL_NOTATION, 
							[VAL_045] = @VAL_045,[VAL_055] = @VAL_055,[VAL_065] = @VAL_065,[VAL_075] = @VAL_075, [VAL_085] = @VAL_085, 
							[VAL_095] = @VAL_095, [VAL_105] = @VAL_105 WHERE [NSV_ID] = @NSV_ID";
            return DBEngine.ExecCommand(System.Data.CommandType.Text, q,
                new string[] { "SOIL_NAME", "IL_VAL_RANGE", "VAL_NOTATION", "VAL_045", "VAL_055", "VAL_065", "VAL_075", "VAL_085", "VAL_095", "VAL_105", "NSV_ID" },
                        new object[] { dr["SOIL_NAME"], dr["IL_VAL_RANGE"], dr["VAL_NOTATION"], dr["VAL_045"],
                        dr["VAL_055"], dr["VAL_065"], dr["VAL_075"], dr["VAL_085"], dr["VAL_095"], dr["VAL_105"], dr["NSV_ID"] }) > 0;
        }

        //Сохранить значения нелитогенных грунтов - значения по умолчанию
        public static bool Save_Nel_Soil_Def_Values(DataRow dr, bool isNew)
        {
            string q;
            // Same insert-or-update pattern, with NSV_DEF_ID identifying the row on update and not
            // written on insert.
            if (isNew)
            {
                q = @"INSERT INTO [Classif].[CL_NEL_SOIL_DEF_VALUES]
						([SOIL_AGE],[SOIL_ORIGIN],[SOIL_NAME],[IL_VAL_RANGE],
						[VAL_035],[VAL_045],[VAL_055],[VAL_065],[VAL_075],[VAL_085],[VAL_095],[VAL_105],[VAL_12],[VAL_14],[VAL_16])
						VALUES(@SOIL_AGE,@SOIL_ORIGIN,@SOIL_NAME,@IL_VAL_RANGE,@VAL_035,@VAL_045,@VAL_055,@VAL_065,@VAL_075,
						@VAL_085,@VAL_095,@VAL_105,@VAL_12,@VAL_14,@VAL_16)";
                return DBEngine.ExecCommand(System.Data.CommandType.Text, q,
                        new string[] { "SOIL_AGE", "SOIL_ORIGIN", "SOIL_NAME", "IL_VAL_RANGE", "VAL_035", 
						"VAL_045", "VAL_055", "VAL_065", "VAL_075", "VAL_085", "VAL_095", "VAL_105", "VAL_12", "VAL_14", "VAL_16" },
                        new object[] { dr["SOIL_AGE"], dr["SOIL_ORIGIN"], dr["SOIL_NAME"], dr["IL_VAL_RANGE"], dr["VAL_035"], dr["VAL_045"],
                        dr["VAL_055"], dr["VAL_065"], dr["VAL_075"], dr["VAL_085"], dr["VAL_095"], dr["VAL_105"], dr["VAL_12"], dr["VAL_14"], 
						dr["VAL_16"] }) > 0;
            }

            q = @"UPDATE [Classif].[CL_NEL_SOIL_DEF_VALUES]
							SET [SOIL_AGE] = @SOIL_AGE, [SOIL_ORIGIN] = @SOIL_ORIGIN, [SOIL_NAME] = @SOIL_NAME,[IL_VAL_RANGE] = @IL_VAL_RANGE,
							[VAL_035] = @VAL_035, [VAL_045] = @VAL_045, [VAL_055] = @VAL_055, [VAL_065] = @VAL_065, [VAL_075] = @VAL_075, 
							[VAL_085] = @VAL_085, [VAL_095] = @VAL_095, [VAL_105] = @VAL_105, [VAL_12] = @VAL_12, [VAL_14] = @VAL_14, [VAL_16] = @VAL_16
							WHERE [NSV_DEF_ID] = @NSV_DEF_ID";
            return DBEngine.ExecCommand(System.Data.CommandType.Text, q,
                new string[] { "SOIL_AGE", "SOIL_ORIGIN", "SOIL_NAME", "IL_VAL_RANGE", "VAL_035", 
						"VAL_045", "VAL_055", "VAL_065", "VAL_075", "VAL_085", "VAL_095", "VAL_105", "VAL_12", "VAL_14", "VAL_16","NSV_DEF_ID" },
                        new object[] { dr["SOIL_AGE"], dr["SOIL_ORIGIN"], dr["SOIL_NAME"], dr["IL_VAL_RANGE"], dr["VAL_035"], dr["VAL_045"],
                        dr["VAL_055"], dr["VAL_065"], dr["VAL_075"], dr["VAL_085"], dr["VAL_095"], dr["VAL_105"], dr["VAL_12"], dr["VAL_14"], 
						dr["VAL_16"], dr["NSV_DEF_ID"] }) > 0;
        }

        public static bool SaveUslowColor(DataRow dr, int color, bool isNew)
        {
            string q;
            // For a new row the id is max(ID) + 1, worked out here; example: existing IDs 3 and 7
            // give 8, and an empty table gives 1. Reading the maximum and inserting are separate
            // commands. COLOR always comes from the color argument, not from the row.
            if (isNew)
            {
                int newId = 1;
                q = "select max(ID) from Classif.CL_USLOV_COLOR";
                DataTable t = DBEngine.GetDataTable(q);
                if (t.Rows.Count > 0 && t.Rows[0][0] != DBNull.Value)
                {
                    newId = Convert.ToInt32(t.Rows[0][0]);
                    newId++;
                }

                q = @"insert into Classif.CL_USLOV_COLOR (ID,CLT_CLASS_RANK,CLT_NETWORK_TYPE,COLOR) values
                            (@ID,@CLT_CLASS_RANK,@CLT_NETWORK_TYPE,@COLOR)";
                return DBEngine.ExecCommand(System.Data.CommandType.Text, q,
                        new string[] { "ID", "CLT_CLASS_RANK", "CLT_NETWORK_TYPE", "COLOR" },
                        new object[] { newId, dr["CLT_CLASS_RANK"], dr["CLT_NETWORK_TYPE"], color }) > 0;
            }

            q = @"update Classif.CL_USLOV_COLOR set CLT_CLASS_RANK=@CLT_CLASS_RANK,CLT_NETWORK_TYPE=@CLT_NETWORK_TYPE,COLOR=@COLOR 
                            where ID=@ID";
            return DBEngine.ExecCommand(System.Data.CommandType.Text, q,
                new string[] { "CLT_CLASS_RANK", "CLT_NETWORK_TYPE", "COLOR", "ID" },
                new object[] { dr["CLT_CLASS_RANK"], dr["CLT_NETWORK_TYPE"], color, dr["ID"] }) > 0;
        }
        /// <summary>
        /// Есть ли Условный знак с данными значениями в таблице
        /// </summary>
        /// <param name="objClass">Классификация пород</param>
        /// <param name="objNet">Тип зем. сети</param>
        /// <param name="id">ID</param>
        public static bool CheckUslovColorRowValues(object objClass, object objNet, object id)
        {
            // When @ID reaches the server as NULL, every row with the same class rank and network
            // type counts. Otherwise the row with that ID is left out, so saving a row unchanged
            // does not match itself. Example: rows (ID 4, rank 2, type 1) and a check for rank 2,
            // type 1 with id 4 gives false.
            string q = "select count(*) from  Classif.CL_USLOV_COLOR where CLT_CLASS_RANK=@CLT_CLASS_RANK and "
                + "CLT_NETWORK_TYPE=@CLT_NETWORK_TYPE and (@ID is null or ID != @ID)";

            return Convert.ToInt32(DBEngine.GetDataTable(System.Data.CommandType.Text, q,
                    new string[] {"CLT_CLASS_RANK", "CLT_NETWORK_TYPE", "ID"}, 
                    new object[] {objClass, objNet, id}).Rows[0][0]) > 0;            
        }

        /// <summary>
        /// Есть ли Условный знак с данными значениями
        /// </summary>
        /// <param name="objMark">Тип знака</param>
        /// <param name="objCenter">Элемент центра тяжести</param>
        public static bool CheckUslovRowValues(object objMark, object objCenter, object id)
        {
            // The row with CL_USL_ID = @ID is left out. If @ID is NULL at the server, CL_USL_ID !=
            // NULL is never true, the count is 0 and the result is false; the two-argument
            // overload counts every row instead.
            string q = "select count(*) from  Classif.CL_USLOV where MARK_TYPE=@MARK_TYPE and "
                + "CENTER_TYPE=@CENTER_TYPE and CL_USL_ID!=@ID";

            return Convert.ToInt32(DBEngine.GetDataTable(System.Data.CommandType.Text, q,
                    new string[] { "MARK_TYPE", "CENTER_TYPE", "ID" },
                    new object[] { objMark, objCenter, id }).Rows[0][0]) > 0;
        }

        /// <summary>
        /// Есть ли Условный знак с данными значениями
        /// </summary>
        /// <param name="objMark">Тип знака</param>
        /// <param name="objCenter">Элемент центра тяжести</param>
        public static bool CheckUslovRowValues(object objMark, object objCenter)
        {
            // Counts every symbol with this mark type and centre type, without excluding any row.
            string q = "select count(*) from  Classif.CL_USLOV where MARK_TYPE=@MARK_TYPE and "
                + "CENTER_TYPE=@CENTER_TYPE";

            return Convert.ToInt32(DBEngine.GetDataTable(System.Data.CommandType.Text, q,
                    new string[] { "MARK_TYPE", "CENTER_TYPE" },
                    new object[] { objMark, objCenter }).Rows[0][0]) > 0;
        }

        /// <summary>
        /// Удалить условный знак
        /// </summary>
        /// <param name="id">ID</param>
        public static bool DeleteUslovColor(string id)
        {
            // A hard delete; true when at least one row was removed.
            return DBEngine.ExecCommand(CommandType.Text, "delete from classif.cl_uslov_color where id = @ID",
                new string[] { "ID" }, new object[] { id }) > 0;
        }

        /// <summary>
        /// Получить значение настройки директора ГГО из БД
        /// </summary>
        public  static string GetGGOKGADirector()
        {            
            // Settings are terms of classifier 7 whose CLT_DATA XML holds an Unid key and a value
            // element. This reads val_str, up to 200 characters, for the key named in the query
            // from an active term, and returns "" when none is found.
            DataTable d = DBEngine.GetDataTable(@"SELECT CLT_DATA.value('(val_str)[1]', 'varchar(200)') from Classif.CL_TERMIN 
							WHERE CL_ID = 7 AND CLT_DATA.value('(Unid)[1]', 'varchar(200)') = 'GGOKGADirector'
							and STATUS = 'A'");
            if (d.Rows.Count > 0)
                return d.Rows[0][0].ToString();
            return string.Empty;
        }
		
		/// <summary>
        /// Получить значение Проверять инвентаризации на наличие критических скважин - дата окончания бурения
        /// </summary>
		public static bool GetInventCriticalBoreDate()
        {            
            // Reads val_bool for this key from an active settings term. It returns false when
            // there is no row or the value is NULL; otherwise Convert.ToBoolean parses the text,
            // which accepts "true" or "false" in any case and throws on other text such as "1".
            DataTable d = DBEngine.GetDataTable(@"SELECT CLT_DATA.value('(val_bool)[1]', 'varchar(10)') from Classif.CL_TERMIN 
							WHERE CL_ID = 7 AND CLT_DATA.value('(Unid)[1]', 'varchar(200)') = 'InventCriticalBoreDate'
							and STATUS = 'A'");
            return d.Rows.Count>0 && d.Rows[0][0] != DBNull.Value && Convert.ToBoolean(d.Rows[0][0]);
        }
		
		/// <summary>
        /// Получить значение Проверять инвентаризации на наличие критических скважин - не проходит на карбонатн. тверд.
        /// </summary>
		public static bool GetInventCriticalNotCarbHardness()
        {            
            // Same lookup and parsing as GetInventCriticalBoreDate, for a different Unid key.
            DataTable d = DBEngine.GetDataTable(@"SELECT CLT_DATA.value('(val_bool)[1]', 'varchar(10)') from Classif.CL_TERMIN 
							WHERE CL_ID = 7 AND CLT_DATA.value('(Unid)[1]', 'varchar(200)') = 'InventCriticalNotCarbHardness'
							and STATUS = 'A'");
            return d.Rows.Count>0 && d.Rows[0][0] != DBNull.Value && Convert.ToBoolean(d.Rows[0][0]);
        }

        public static DataTable GetCoordSys()
        {
            // Returns every coordinate system, whatever its IS_ACTUAL, from the database named in
            // the query text.
            return DBEngine.GetDataTable(@"SELECT [ID]
                                 ,[CS_TYPE_ID]
                                 ,[CS_NAME]
                                 ,[CS_NOTE]
                                 ,[CS_IND_SYS]
                                 ,[IS_ACTUAL]
                           FROM [DRARARO_TOPO_PLANS].[Classif].[CL_COORDSYS]");
        }

        public static DataTable GetCoordSysType()
        {
            // Returns every coordinate system type, unfiltered, from the same database as
            // GetCoordSys.
            return DBEngine.GetDataTable(@"SELECT [ID]
                                 ,[NAME]
                                 ,[COORD_NMB]
                                 ,[NOTE]
                           FROM [DRARARO_TOPO_PLANS].[Classif].[CL_COORDSYS_TYPE]");
        }

        public static bool DeleteCoordSys(string id)
        {
            string q = "delete from classif.cl_coordsys where id = @ID";
            // Any failure, for example a row that is still referenced, is reported as false
            // instead of an exception (ExecCommand records it in LastException). An id that
            // matches nothing still returns true.
            try
            {
                DBEngine.ExecCommand(CommandType.Text, q, new string[] { "ID" }, new object[] { id });
            }
            catch
            {
                return false;
            }

            return DBEngine.LastException == null;
        }
        /// <summary>
        /// Сохранить запись в классификаторе 'Координатные системы'
        /// </summary>
        public static bool SaveCoordSys(DataRow dr, bool isNew)
        {
            string q;
            // On insert the ID column is not in the list, so the database supplies it and this
            // method does not return it. On update the row is matched by dr["ID"]. The result is
            // true when at least one row was affected.
            if (isNew)
            {
                q = @"insert into Classif.CL_COORDSYS (CS_TYPE_ID,CS_NAME,CS_NOTE,CS_IND_SYS,IS_ACTUAL) 
                        values
                        (@CS_TYPE_ID,@CS_NAME,@CS_NOTE,@CS_IND_SYS,@IS_ACTUAL)";
                return DBEngine.ExecCommand(System.Data.CommandType.Text, q,
                        new string[] { "CS_TYPE_ID", "CS_NAME", "CS_NOTE", "CS_IND_SYS", "IS_ACTUAL" },
                        new object[] { dr["CS_TYPE_ID"], dr["CS_NAME"], dr["CS_NOTE"], 
                            dr["CS_IND_SYS"], dr["IS_ACTUAL"] }) > 0;
            }

            q = @"update Classif.CL_COORDSYS set CS_TYPE_ID=@CS_TYPE_ID,CS_NAME=@CS_NAME,CS_NOTE=@CS_NOTE,CS_IND_SYS=@CS_IND_SYS,IS_ACTUAL=@IS_ACTUAL 
                            where ID=@ID";
            return DBEngine.ExecCommand(System.Data.CommandType.Text, q,
                new string[] { "CS_TYPE_ID", "CS_NAME", "CS_NOTE", "CS_IND_SYS", "IS_ACTUAL", "ID" },
                new object[] { dr["CS_TYPE_ID"], dr["CS_NAME"], dr["CS_NOTE"], dr["CS_IND_SYS"], dr["IS_ACTUAL"], dr["ID"] }) > 0;
        }
        #endregion
    }
}
