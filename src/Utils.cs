/*
 * Builds and saves classifier data. Each classifier keeps a schema in CL_STRUCT, a run of sibling
 * XML elements whose attributes (code, name, type, displ, main, maxlen and others) describe one
 * column each. Each termin keeps its values in CLT_DATA, whose element names match those codes.
 * GetTermins turns the schema into a typed DataTable and fills one row per termin by parsing
 * CLT_DATA. SetTermin turns such a row back into XML, and GetClassifierColumns and the lookup
 * builders make DevExpress grid columns and editors from the same schema. The rest covers soil
 * classifier export and import with version checks, corrosion grading by thresholds, lookups of
 * termins by name or code, and building tablet file paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Data;
using System.Windows.Forms;
using System.Xml;
using NorroTix.SoilsTableAdapters;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using System.Data.SqlClient;
using DRARARO_Utils;
using System.Runtime.CompilerServices;

namespace NorroTix
{
    /// <summary>
    /// Static helpers with no instance state. Most methods query through DBEngine or DBHelper and
    /// return a DataTable, a single id or a string.
    /// </summary>
    public static class Utils
    {
		private static bool HasErrors { get; set; }
		#region Working with classifiers and termins
		/// <summary>
		/// Same as the two-argument overload with InsertBrackets false, so every element comes out
		/// empty.
		/// </summary>
		public static string GetTerminXmlSchema(int CL_ID)
		{
			return GetTerminXmlSchema(CL_ID, false);
		}
		/// <summary>
		/// Makes an XML template with one empty element per schema column, or with numbered
		/// placeholders when InsertBrackets is true. Example: a schema with codes a and b gives
		/// "&lt;a&gt;{0}&lt;/a&gt;&lt;b&gt;{1}&lt;/b&gt;", which string.Format can fill in order.
		/// The classifier row must exist, because Rows[0] on an empty result throws.
		/// </summary>
		public static string GetTerminXmlSchema(int CL_ID, bool InsertBrackets)
		{
		    string CL_STRUCT = DBEngine.GetDataTable("select CL_STRUCT from Classif.CL_TYPE where CL_ID=" + CL_ID.ToString())
                            .Rows[0]["CL_STRUCT"].ToString();

			// Get column collection from termins xml
			XmlDocument XSchema = new XmlDocument();
			// CL_STRUCT holds sibling elements with no single root, so it is wrapped in <root>
			// before LoadXml, which needs exactly one document element.
			XSchema.LoadXml("<root>" + CL_STRUCT + "</root>");
			XmlElement SchemaNode = XSchema.DocumentElement;
			StringBuilder xmlb = new StringBuilder();

			// Create columns
            if (SchemaNode != null)
            {
                // cn goes up only when a placeholder is written, so the placeholder numbers stay
                // contiguous from 0.
                int cn = 0;
                foreach (XmlNode xColumn in SchemaNode.ChildNodes)
                {
                    // Attributes is null for non-element nodes such as comments, so only elements
                    // add output. Every element must carry a code attribute.
                    if (xColumn.Attributes != null)
                        xmlb.Append("<" + xColumn.Attributes["code"].Value + ">") //name
                            .Append(InsertBrackets ? "{" + (cn++) + "}" : "")
                            .Append("</" + xColumn.Attributes["code"].Value + ">");
                }
            }
		    return xmlb.ToString();
		}
		/// <summary>
		/// Replaces the grid's columns with three hidden service columns (CLT_ID, STATUS,
		/// DATE_ARCH) followed by one column per schema element. This matches the table GetTermins
		/// builds when AllData is true. The schema's type attribute picks the editor, and its displ
		/// attribute picks whether the column shows.
		/// </summary>
		public static void GetClassifierColumns(GridColumnCollection Columns, string xml)
		{
			// Get column collection from termins xml
			XmlDocument XSchema = new XmlDocument();
            XSchema.LoadXml("<root>" + xml + "</root>");
			XmlElement SchemaNode = XSchema.DocumentElement;
			// Create columns
			Columns.Clear();
			// The service columns go in first so that they hold positions 0 to 2, ahead of every
			// schema column.
			GridColumn gfCol = new GridColumn();
			gfCol.FieldName = "CLT_ID";
			gfCol.Caption = "Код";
			gfCol.Visible = false;
			Columns.Add(gfCol);
			gfCol = new GridColumn();
			gfCol.FieldName = "STATUS";
			gfCol.Caption = "Статус";
			gfCol.Visible = false;
			Columns.Add(gfCol);
			gfCol = new GridColumn();
			gfCol.FieldName = "DATE_ARCH";
			gfCol.Caption = "Дата удаления";
			gfCol.Visible = false;
			Columns.Add(gfCol);
			foreach (XmlNode xColumn in SchemaNode.ChildNodes)
			{
			    // Elements with a missing or empty name or code get no column.
			    if (xColumn.Attributes["name"] == null
			        || xColumn.Attributes["name"].Value.Length == 0
			        || xColumn.Attributes["code"] == null
			        || xColumn.Attributes["code"].Value.Length == 0)
			        continue;

			    gfCol = new GridColumn();
					gfCol.Visible = true;
					gfCol.UnboundType = DevExpress.Data.UnboundColumnType.Bound;
					// VisibleIndex follows the current column count, which already includes the
					// three hidden columns, so the first schema column gets index 3.
					gfCol.VisibleIndex = Columns.Count;
					gfCol.Caption = xColumn.Attributes["name"].Value;
					gfCol.FieldName = xColumn.Attributes["code"].Value;
					// displ is read without a null check, so every element that reaches this line
					// needs it. Only "1" shows the column, and this overrides the Visible = true
					// set above.
					gfCol.Visible = xColumn.Attributes["displ"].Value == "1";

					if (xColumn.Attributes["type"] == null)
						gfCol.ColumnEdit = new RepositoryItemTextEdit();
					else
					{
						// The type may carry an argument after '|'. Example: "class|15" gives
						// editType[0] = "class" and editType[1] = "15", and the lookup below uses
						// the second part as a classifier id.
						string[] editType = xColumn.Attributes["type"].Value.Split('|');
						switch (editType[0])
						{
							case "bool":
								RepositoryItemCheckEdit repEdit = new RepositoryItemCheckEdit();
								gfCol.ColumnEdit = repEdit;
								break;
							case "datetime":
							case "date":
								RepositoryItemDateEdit repDate = new RepositoryItemDateEdit();
								// A missing maxlen becomes 0.
								repDate.MaxLength = xColumn.Attributes["maxlen"] == null ?
									0 : Convert.ToInt32(xColumn.Attributes["maxlen"].Value);
								gfCol.ColumnEdit = repDate;
								break;
							case "number":
								RepositoryItemSpinEdit repEditNum = new RepositoryItemSpinEdit();
								repEditNum.MaxLength = xColumn.Attributes["maxlen"] == null ?
									0 : Convert.ToInt32(xColumn.Attributes["maxlen"].Value);
								// minval and maxval are parsed as whole numbers, even for spin
								// editors that accept fractions.
								if (xColumn.Attributes["minval"] != null)
									repEditNum.MinValue = Convert.ToInt32(xColumn.Attributes["minval"].Value);
								if (xColumn.Attributes["maxval"] != null)
									repEditNum.MaxValue = Convert.ToInt32(xColumn.Attributes["maxval"].Value);
								// mantnum is the number of digits after the decimal point. Without
								// it the editor takes whole numbers only.
								if (xColumn.Attributes["mantnum"] == null)
									repEditNum.IsFloatValue = false;
								else
								{
									repEditNum.IsFloatValue = true;
									// The spin step is 10 to the power of minus mantnum. Example:
									// mantnum 2 gives an increment of 0.01. Convert.ToByte limits
									// mantnum to 0 to 255.
									repEditNum.Increment = Convert.ToDecimal(1.0 / Math.Pow(10, Convert.ToByte(xColumn.Attributes["mantnum"].Value)));
								}
								gfCol.ColumnEdit = repEditNum;
								break;
							case "class":
                                // A class type with no id after '|' skips the rest of the loop
                                // body, so the column is never added. Here continue acts on the
                                // foreach, not on the switch.
                                if (editType.Length < 2) continue;
								// Each class column gets its own lookup editor, which loads that
								// classifier's termins straight away.
								gfCol.ColumnEdit = GetInLineLookUpClassifier(editType[1]);
								break;
							case "image":
								RepositoryItemPictureEdit repEditPict = new RepositoryItemPictureEdit();
								repEditPict.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Clip;
								gfCol.ColumnEdit = repEditPict;
								break;
							default:
								// Every other type, including a plain string, gets a text editor.
								// A maxlen of 500 or more switches to a memo editor and a wider
								// column. Example: maxlen 1000 gives a memo with width 120, while
								// a missing maxlen (0) gives a text editor with width 85.
								int MaxLen = xColumn.Attributes["maxlen"] == null ? 0 :
										Convert.ToInt32(xColumn.Attributes["maxlen"].Value);
								RepositoryItemTextEdit repText;
								if (MaxLen < 500)
								{
									repText = new RepositoryItemTextEdit();
									gfCol.Width = 85;
								}
								else
								{
									// RepositoryItemMemoEdit derives from RepositoryItemTextEdit,
									// so it fits the same variable and the MaxLength assignment
									// below covers both.
									repText = new RepositoryItemMemoEdit();
									gfCol.Width = 120;
								}
								repText.MaxLength = MaxLen;
								gfCol.ColumnEdit = repText;
								break;
						}
					}
					// A column is added only once its editor is set; the class branch without an
					// id never gets here.
					Columns.Add(gfCol);
			}
		}

		/// <summary>
		/// Builds a drop-down cell editor over one classifier's termins. It stores CLT_ID as the
		/// value and shows the column whose code is "name", so the classifier's schema needs a
		/// column with that code.
		/// </summary>
		public static RepositoryItemGridLookUpEdit GetInLineLookUpClassifier(string CL_ID)
		{
			RepositoryItemGridLookUpEdit gridLook = new RepositoryItemGridLookUpEdit();
			gridLook.View = new GridView();
			DataTable dt = GetTermins(CL_ID);
			gridLook.ValueMember = "CLT_ID";
			gridLook.DisplayMember = "name";
			gridLook.NullText = "";

			gridLook.DataSource = dt;
			// PopulateViewColumns creates view columns from the DataSource, so it must run after
			// DataSource is assigned.
			gridLook.PopulateViewColumns();
            // Every column except name is hidden, so the drop-down lists the names alone.
            foreach (GridColumn col in gridLook.View.Columns.Cast<GridColumn>().Where(col => col.FieldName != "name"))
            {
                col.Visible = false;
            }
			gridLook.View.OptionsView.ShowColumnHeaders = false;
			gridLook.View.OptionsView.ShowGroupPanel = false;
			gridLook.View.OptionsBehavior.Editable = false;
			
			return gridLook;
		}

		/// <summary>
		/// Binds a standalone lookup control to a classifier's termins. Unlike the inline editor,
		/// it adds a view column by hand for every table column and hides only CLT_ID, so all the
		/// other schema columns stay visible in the drop-down.
		/// </summary>
		public static void GetStandaloneLookUpClassifier(GridLookUpEdit lookupControl, string CL_ID)
		{
			DataTable dt = GetTermins(CL_ID);

			GridView gridView = lookupControl.Properties.View;
			foreach (DataColumn dc in dt.Columns)
			{
				GridColumn gColumn = new GridColumn();
				// The column name joins the view name and the field name.
				gColumn.Name = gridView.Name + dc.ColumnName;
				gColumn.FieldName = dc.ColumnName;
				// GetTermins sets DataColumn.Caption to the schema's name attribute. CLT_ID has no
				// caption set, so its caption is the column name, though that column is hidden
				// anyway.
				gColumn.Caption = dc.Caption;
				gridView.Columns.Add(gColumn);
			}
			gridView.Columns["CLT_ID"].Visible = false;
			lookupControl.Properties.ValueMember = "CLT_ID";
			lookupControl.Properties.DisplayMember = "name";
			lookupControl.Properties.DataSource = dt;
		}

        /// <summary>
        /// Converts the id to text and uses the string overload.
        /// </summary>
        public static DataTable GetTermins(int CL_ID)
		{
			return GetTermins(CL_ID.ToString());
		}
        /// <summary>
        /// Reads cl_struct from the first row of the first table that DBHelper.GetClassifiers
        /// returns, then builds the table with no display filter, no STATUS or DATE_ARCH columns
        /// and no extra condition.
        /// </summary>
        public static DataTable GetTermins(string CL_ID)
		{
			DataSet DS = DBHelper.GetClassifiers(CL_ID);
            return GetTermins(DS.Tables[0].Rows[0]["cl_struct"].ToString(), CL_ID, false, false, null);
		}
		/// <summary>
		/// Active-data form of the overload below, passing AllData false with a caller's condition.
		/// </summary>
		public static DataTable GetTermins(int CL_ID, string SqlWhere)
		{
			return GetTermins(CL_ID, false, SqlWhere);
		}
		/// <summary>
		/// Fetches the schema for the classifier and passes AllData and SqlWhere on to the query of
		/// termin rows.
		/// </summary>
		public static DataTable GetTermins(int CL_ID, bool AllData, string SqlWhere)
		{
			DataSet DS = DBHelper.GetClassifiers(CL_ID.ToString());
            return GetTermins(DS.Tables[0].Rows[0]["cl_struct"].ToString(), CL_ID.ToString(), false, AllData, SqlWhere);
		}

        /// <summary>
        /// Like the overload above, but with no extra condition.
        /// </summary>
        public static DataTable GetTermins(int CL_ID, bool AllData)
        {
            DataSet DS = DBHelper.GetClassifiers(CL_ID.ToString());
            return GetTermins(DS.Tables[0].Rows[0]["cl_struct"].ToString(), CL_ID.ToString(), false, AllData, null);
        }

        /// <summary>
        /// Uses the rows in Source instead of querying termins. Source needs CLT_ID and CLT_DATA
        /// columns, plus STATUS and DATE_ARCH when AllData is true.
        /// </summary>
        public static DataTable GetTermins(int CL_ID, bool AllData, DataTable Source)
        {
            DataSet DS = DBHelper.GetClassifiers(CL_ID.ToString());
            return GetTermins(DS.Tables[0].Rows[0]["cl_struct"].ToString(), CL_ID.ToString(), false, AllData, null, Source);
        }


		/// <summary>
		/// For callers that already have the schema text: no display filter, no status columns and
		/// no condition.
		/// </summary>
		public static DataTable GetTermins(string CL_STRUCT, string CL_ID)
		{
            return GetTermins(CL_STRUCT, CL_ID, false, false, null);
		}
        /// <summary>
        /// Forwards with a null Source, so the termin rows are queried.
        /// </summary>
        public static DataTable GetTermins(string CL_STRUCT, string CL_ID, bool CheckDisplay, bool AllData, string SqlWhere)
        {
            return GetTermins(CL_STRUCT, CL_ID, CheckDisplay, AllData, SqlWhere, null);
        }
        /// <summary>
        /// Builds a typed table from a schema and fills it from termin rows. Column 0 is CLT_ID,
        /// then STATUS and DATE_ARCH when AllData is true, then one column per schema element that
        /// has a code. Each column stores its array position in the "n" extended property. The row
        /// filling below uses it to place parsed values, and SetTermin uses it to read them back.
        /// Values go into an object array as strings and are converted to the column types when the
        /// row is added.
        /// </summary>
        public static DataTable GetTermins(string CL_STRUCT, string CL_ID, bool CheckDisplay, bool AllData, string SqlWhere, DataTable Source)
        {
            // Get termin values
            DataTable sourceTable = Source ?? DBHelper.GetTerminsForClassifier(CL_ID, SqlWhere, AllData);
			// Get column collection from termins xml
			XmlDocument XSchema = new XmlDocument();
			XSchema.LoadXml("<root>" + CL_STRUCT + "</root>");
			XmlElement SchemaNode = XSchema.DocumentElement;
			DataTable dtDataTable = new DataTable();
			// Create columns

		    int colnum = 0;
			DataColumn dc = new DataColumn();
			dc.ColumnName = "CLT_ID";
			dc.DataType = typeof(int);
			// colnum goes up exactly when a column is added, so "n" always equals the column's
			// ordinal in the table.
			dc.ExtendedProperties.Add("n", colnum);
			dtDataTable.Columns.Add(dc);
		    colnum++;


			// With AllData the status columns take positions 1 and 2, and every source row must
			// then have STATUS and DATE_ARCH fields.
			if (AllData)
			{
				dc = new DataColumn();
				dc.ColumnName = "STATUS";
				dc.DataType = typeof(string);
				dc.ExtendedProperties.Add("n", colnum);
				dtDataTable.Columns.Add(dc);
				colnum++;
				dc = new DataColumn();
				dc.ColumnName = "DATE_ARCH";
				dc.DataType = typeof(DateTime);
				dc.ExtendedProperties.Add("n", colnum);
				dtDataTable.Columns.Add(dc);
				colnum++;
			}

            bool hasMainColumn = false;
			foreach (XmlNode xColumn in SchemaNode.ChildNodes)
			{
			    // With CheckDisplay, elements whose displ is "0" get no column, and their values
			    // are later dropped from every row. In that mode every element needs a displ
			    // attribute.
			    if ((CheckDisplay && xColumn.Attributes["displ"].Value == "0"))
			        continue;
			    dc = new DataColumn();
					// Elements without a code get no column and use no position number. Those with
					// a code must also carry name and main attributes.
					if (xColumn.Attributes["code"] != null)
					{
						dc.Caption = xColumn.Attributes["name"].Value;
						dc.ColumnName = xColumn.Attributes["code"].Value;
						dc.ExtendedProperties.Add("n", colnum);
						// Only the first element with main "1" is flagged. Example: if two
						// elements have main="1", only the earlier one is marked. SetTermin takes
						// the flagged column's value as the termin name.
						if (xColumn.Attributes["main"].Value == "1" && !hasMainColumn)
						{
                            dc.ExtendedProperties.Add("main", 1);
                            hasMainColumn = true;
						}
						colnum++;
						if (xColumn.Attributes["type"] == null)
							dc.DataType = typeof(string);
						else
						{
							// The whole type string is compared here, so a value such as
							// "class|15" falls to the default and becomes a string column, while
							// GetClassifierColumns splits it at '|'.
							switch (xColumn.Attributes["type"].Value)
							{
								case "bool":
									dc.DataType = typeof(bool);
									break;
								case "datetime":
								case "date":
									dc.DataType = typeof(DateTime);
									break;
								case "number":
									dc.DataType = typeof(decimal);
									break;
								// Images become byte arrays; GetTerminDetails has no such case and
								// keeps them as strings.
								case "image":
									dc.DataType = typeof(byte[]);
									break;
								default:
									dc.DataType = typeof(string);
									break;
							}
						}
						dtDataTable.Columns.Add(dc);
					}
			}

			// The local decimal separator and short date format are read once and used for every
			// row.
			string decSep = CommonUtils.GetDecimalSeparator();
			string dateFormat = CommonUtils.GetDateShortFormat();

			DateTime dt;
			foreach (DataRow drSourceRow in sourceTable.Rows)
			{
                object[] dataRow;
                // A missing or empty CLT_DATA gives a row of nulls apart from the identity and
                // status fields. DBNull turns into an empty string through ToString, so the length
                // check catches it.
                if (drSourceRow["CLT_DATA"] == null || drSourceRow["CLT_DATA"].ToString().Length == 0)
                {
                    dataRow = new object[dtDataTable.Columns.Count];
                }
                else
                {
                    XmlDocument XData = new XmlDocument();
                    // CLT_DATA is a run of sibling elements, so it is wrapped in <root> like the
                    // schema.
                    XData.LoadXml("<root>" + drSourceRow["CLT_DATA"] + "</root>");

                    XmlElement XDataElement = XData.DocumentElement;

                    dataRow = new object[dtDataTable.Columns.Count];

                    foreach (XmlNode xDataRow in XDataElement.ChildNodes)
                    {
                        // Empty values are skipped, and so are elements with no matching column.
                        // The string indexer of DataColumnCollection returns null for an unknown
                        // name, which covers elements dropped by CheckDisplay or absent from the
                        // schema.
                        if (xDataRow.InnerText.Length == 0 || dtDataTable.Columns[xDataRow.Name] == null) continue;
                        // colnum is no longer needed as a counter at this point, so it is reused
                        // to hold the target slot.
                        colnum = Convert.ToInt32(dtDataTable.Columns[xDataRow.Name].ExtendedProperties["n"]);
                        string term = xDataRow.InnerText;
                        // Numbers are stored with '.', and it is swapped for the local separator.
                        // Example: with ',' as separator, "12.5" becomes "12,5".
                        if (dtDataTable.Columns[colnum].DataType == typeof(decimal))
                            term = term.Replace(".", decSep);
                        // A date that parses is rewritten in the short format; one that does not
                        // parse is passed on as it is.
                        if (dtDataTable.Columns[colnum].DataType == typeof(DateTime) && DateTime.TryParse(term, out dt))
                            term = dt.ToString(dateFormat);
                        if (dtDataTable.Columns[colnum].DataType == typeof(byte[]))
                        {
                            // Images are stored as comma-separated byte values, so they are
                            // decoded here instead of being kept as text.
                            byte[] byteImg = GetBytesFromString(term);
                            dataRow.SetValue(byteImg, colnum);
                        }
                        else
                            dataRow.SetValue(term, colnum);
                    }

                }
                // CLT_ID is written last, so it also replaces any value that a data element named
                // CLT_ID put into slot 0.
                dataRow.SetValue(drSourceRow["CLT_ID"], 0);
                if (AllData)
                {
                    dataRow.SetValue(drSourceRow["STATUS"], 1);
                    // DATE_ARCH goes in as a formatted string or null. The typed column converts
                    // it back when the row is added.
                    dataRow.SetValue(drSourceRow["DATE_ARCH"] == DBNull.Value ? (object)null :
                        Convert.ToDateTime(drSourceRow["DATE_ARCH"]).ToString(dateFormat), 2);
                }
                // Rows.Add converts each string to its column's type, and a value that cannot be
                // converted makes the call throw.
                dtDataTable.Rows.Add(dataRow);
            }
			return dtDataTable;
		}

        /// <summary>
        /// Loads one termin as a single-row table. The steps are those of GetTermins without STATUS
        /// or DATE_ARCH, without the display filter or main flag, and without a byte-array type, so
        /// image values stay strings. The returned row belongs to a new table built here.
        /// </summary>
        public static DataRow GetTerminDetails(int CL_ID, int CLT_ID)
        {
            DataRow drSourceRow = DBHelper.GetTermin(CLT_ID.ToString()); 
            DataSet DS = DBHelper.GetClassifiers(CL_ID.ToString());
            // The classifier must exist, because Rows[0] on an empty table throws.
            DataRow drClassifier = DS.Tables[0].Rows[0];
            // Get column collection from termins xml
            XmlDocument XSchema = new XmlDocument();
            XSchema.LoadXml("<root>" + drClassifier["CL_STRUCT"] + "</root>");
            XmlElement SchemaNode = XSchema.DocumentElement;
            DataTable dtDataTable = new DataTable();
            // Create columns

            int colnum = 0;
            DataColumn dc = new DataColumn();
            dc.ColumnName = "CLT_ID";
            dc.DataType = typeof(int);
            dc.ExtendedProperties.Add("n", colnum);
            dtDataTable.Columns.Add(dc);
            colnum++;


            foreach (XmlNode xColumn in SchemaNode.ChildNodes)
            {
                dc = new DataColumn();
                // As in GetTermins, only elements with a code become columns, and a name attribute
                // is then required.
                if (xColumn.Attributes["code"] != null)
                {
                    dc.Caption = xColumn.Attributes["name"].Value;
                    dc.ColumnName = xColumn.Attributes["code"].Value;
                    dc.ExtendedProperties.Add("n", colnum);
                    colnum++;
                    if (xColumn.Attributes["type"] == null)
                        dc.DataType = typeof(string);
                    else
                    {
                        switch (xColumn.Attributes["type"].Value)
                        {
                            case "bool":
                                dc.DataType = typeof(bool);
                                break;
                            case "datetime":
                            case "date":
                                dc.DataType = typeof(DateTime);
                                break;
                            case "number":
                                dc.DataType = typeof(decimal);
                                break;
                            default:
                                dc.DataType = typeof(string);
                                break;
                        }
                    }
                    dtDataTable.Columns.Add(dc);
                }
            }

            string decSep = CommonUtils.GetDecimalSeparator();
            string dateFormat = CommonUtils.GetDateShortFormat();

            DateTime dt;
            object[] dataRow;
            if (drSourceRow["CLT_DATA"] == null || drSourceRow["CLT_DATA"].ToString().Length == 0)
            {
                // With no data, only slot 0 is filled. Rows.Add gives every column beyond the two
                // array slots its default value.
                dataRow = new object[2];
            }
            else
            {
                XmlDocument XData = new XmlDocument();
                XData.LoadXml("<root>" + drSourceRow["CLT_DATA"] + "</root>");

                XmlElement XDataElement = XData.DocumentElement;

                dataRow = new object[dtDataTable.Columns.Count];

                foreach (XmlNode xDataRow in XDataElement.ChildNodes)
                {
                    // Values are matched to columns by element name, and empty or unknown elements
                    // are skipped.
                    if (xDataRow.InnerText.Length == 0 || dtDataTable.Columns[xDataRow.Name] == null) continue;
                    colnum = Convert.ToInt32(dtDataTable.Columns[xDataRow.Name].ExtendedProperties["n"]);
                    string term = xDataRow.InnerText;
                    if (dtDataTable.Columns[colnum].DataType == typeof(decimal))
                        term = term.Replace(".", decSep);
                    if (dtDataTable.Columns[colnum].DataType == typeof(DateTime) && DateTime.TryParse(term, out dt))
                        term = dt.ToString(dateFormat);
                    dataRow.SetValue(term, colnum);
                }
            }
            // The requested id goes into slot 0 whatever the data held.
            dataRow.SetValue(CLT_ID, 0);

            // Rows.Add returns the row it created, so the caller gets a row attached to the new
            // table.
            return dtDataTable.Rows.Add(dataRow);
        }

        /// <summary>
        /// Works on the view's underlying row.
        /// </summary>
        public static string SetTermin(string CL_ID, DataRowView RowView)
        {
            return SetTermin(CL_ID, RowView.Row);
        }
        /// <summary>
        /// Reverses GetTermins: every column except CLT_ID becomes an element named after the
        /// column, read from ItemArray by the column's "n" position. Numbers get '.' back as
        /// separator, dates become year-month-day without zero padding, and images become
        /// comma-separated bytes. The flagged main column supplies the termin name, and the result
        /// is passed to DBHelper.SaveTermin. STATUS and DATE_ARCH, when the table has them, are
        /// written as elements too.
        /// </summary>
        public static string SetTermin(string CL_ID, DataRow RowData)
        {
            // repair decimal separator
            string decSep = CommonUtils.GetDecimalSeparator();
            string CLT_ID = null;
            string TerminName = null;
            string Val = null;
            DateTime dt;

            // Build termin xml from columns
            StringBuilder xmlb = new StringBuilder();
            foreach (DataColumn dc in RowData.Table.Columns)
            {
                if (dc.ColumnName == "CLT_ID")
                {
                    // CLT_ID is taken from ItemArray[0], so the table must keep CLT_ID as its
                    // first column, as GetTermins does.
                    CLT_ID = RowData.ItemArray[0].ToString();
                    continue;
                }
                // Every column other than CLT_ID needs the "n" property. A DBNull value gives an
                // empty string.
                Val = RowData.ItemArray[Convert.ToInt32(dc.ExtendedProperties["n"].ToString())].ToString();
                if (dc.DataType == typeof(decimal))
                    Val = Val.Replace(decSep, ".");
                // Dates are written with a '-' between parts, with the month and day not padded;
                // for example month 3 is written as "3".
                if (dc.DataType == typeof(DateTime) && DateTime.TryParse(Val, out dt))
                    // repair date format
                    Val = dt.Year + "-" + dt.Month + "-" + dt.Day;
                // The byte-array check comes after the text conversion and replaces its result. A
                // null image becomes an empty value.
                if (dc.DataType == typeof(byte[]))
                {
                    if (RowData.ItemArray[Convert.ToInt32(dc.ExtendedProperties["n"])] == DBNull.Value)
                        Val = "";
                    else
                        Val = GetStringFromBytes((byte[])RowData.ItemArray[Convert.ToInt32(dc.ExtendedProperties["n"])]);
                }
                // With no main column, TerminName stays null when it is passed to SaveTermin.
                if (dc.ExtendedProperties.ContainsKey("main"))
                    TerminName = Val;
                
                // Empty values become self-closing elements, so every column still appears in the
                // saved XML.
                if (Val.Length > 0)
                {
                    // Values are escaped as XML text.
                    xmlb.Append("<" + dc.ColumnName + ">");
                    xmlb.Append(Val.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;"));
                    xmlb.Append("</" + dc.ColumnName + ">");
                }
                else
                    xmlb.Append("<" + dc.ColumnName + " />");
            }
            // Returns whatever DBHelper.SaveTermin returns for this classifier, id, name and XML.
            return DBHelper.SaveTermin(CL_ID, CLT_ID, TerminName, xmlb.ToString());
        }


        /// <summary>
        /// Creates a comma-delimited string from a collection of bytes.
        /// </summary>
        /// <param name="Array"></param>
        /// <returns></returns>
        private static string GetStringFromBytes(IEnumerable<byte> Array)
        {
            // Example: bytes 1, 2 and 255 give "1,2,255". An empty sequence gives an empty string,
            // since TrimEnd then has nothing to remove.
            StringBuilder sb = new StringBuilder();
            foreach (byte x in Array)
            {
                sb.Append(x.ToString() + ",");
            }
            return sb.ToString().TrimEnd(',');
        }

        /// <summary>
        /// Converts comma-delimited string of numbers to byte array.
        /// </summary>
        /// <param name="Bytes"></param>
        /// <returns></returns>
        private static byte[] GetBytesFromString(string Bytes)
        {
            // Example: "1,2,255" gives bytes 1, 2 and 255. Empty items stay 0, so an empty string
            // gives a one-byte array holding 0. An item above 255 makes Convert.ToByte throw.
            string[] items = Bytes.Split(',');
            byte[] barr = new byte[items.Length];
            for (int i = 0; i < barr.Length; i++)
            {
                if (!string.IsNullOrEmpty(items[i]))
                    barr[i] = Convert.ToByte(items[i]);
            }
            return barr;
        }

        /// <summary>
        /// Textures
        /// </summary>
        /// <param name="CLT_ID"></param>
        /// <returns></returns>
        public static string GetTexturePatterns(int CLT_ID)
        {
            // Joins the CLP_PATTERN values of every row for the termin with commas, or returns an
            // empty string when there are none.
            StringBuilder termins = new StringBuilder();
            foreach (DataRow dr in DBHelper.GetTexturePatterns(CLT_ID).Rows)
            {
                termins.Append(dr["CLP_PATTERN"] + ",");
            }
            if (termins.Length > 0)
                return termins.ToString().TrimEnd(',');
            return "";
            
        }


        /// <summary>
        /// Выгрузка классификаторов в XML-файл
        /// </summary>
        /// <returns>полное имя выгруженного файла</returns>
	    public static string ExportClassifiersToXML()
	    {
	        // Asks the user where to save, proposes the name class_{next data version}_{date as
	        // yyyyMMdd}.xml, and remembers the chosen folder. It deletes any existing file at that
	        // path and saves the XML from DBHelper.GetSoilClassifiersXML. It returns the full
	        // path, or an empty string when the user cancels or the delete fails.
	        string fullFileName = string.Empty;
            string physFileName = string.Empty;
	        int fodVer = GetSoilClassifDataVersion();

	        // The proposed number is one above the stored data version. Example: version 7 gives
	        // "class_8_...". With no version (-1) the number is left out, giving "class__"
	        // followed by the date.
	        if (fodVer != -1) physFileName = (++fodVer).ToString();
            
            //Сохранение файла
	        using (SaveFileDialog sfd = new SaveFileDialog())
	        {
	            // When no export folder has been stored yet, the dialog starts in the application
	            // folder.
	            object savePath = CommonUtils.getUserAppDataRegistryValue("FormularExportPath");

                // Month and day are padded to two digits, so the date part is always eight
                // characters.
                string dt = String.Concat(
                    DateTime.Now.Year.ToString(),
                    CommonUtils.AddLeadingSymbols(DateTime.Now.Month.ToString(), '0', 2),
                    CommonUtils.AddLeadingSymbols(DateTime.Now.Day.ToString(), '0', 2));

                sfd.InitialDirectory = savePath == null ? Application.StartupPath : savePath.ToString(); 

                sfd.DefaultExt = "xml";
                sfd.SupportMultiDottedExtensions = true;
                sfd.FileName = String.Format("class_{0}_{1}.xml", physFileName, dt);


                if (sfd.ShowDialog() == DialogResult.OK) fullFileName = sfd.FileName;
                else return "";

                // The chosen folder is remembered as the next starting directory.
                CommonUtils.setUserAppDataRegistryValue("FormularExportPath", Path.GetDirectoryName(sfd.FileName));
	        }

			// An existing file is deleted before saving. If the delete fails, the error is shown
			// and nothing is exported.
			if (File.Exists(fullFileName))
			{
				try
				{
                    File.Delete(fullFileName);
				}
				catch(Exception ex)
				{
					ShowMessage.Show(ex.Message, "Ошибка доступа к файлу", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return "";
				}
			}
            DBHelper.GetSoilClassifiersXML().Save(fullFileName);
            return fullFileName;
	    }

        /// <summary>
        /// Reads the data version kept as the val_nmb value of the active termin with Unid
        /// FODSoilClassifDataVer in classifier 300. It returns -1 unless exactly one such row
        /// exists.
        /// </summary>
        private static int GetSoilClassifDataVersion()
        {
            DataTable dt = DBEngine.GetDataTable(
                    @"select CLT_DATA.value('(val_nmb)[1]', 'decimal') from [Classif].[CL_TERMIN] 
						   where CL_ID = 300 AND CLT_DATA.value('(Unid)[1]', 'varchar(200)') = 'FODSoilClassifDataVer' 
						   and [STATUS] = 'A' "
                    );
            // The value is read as decimal, and Convert.ToInt32 rounds a fractional value to the
            // nearest whole number.
            if (dt.Rows.Count == 1)
                return Convert.ToInt32(dt.Rows[0][0]);

            return -1;
        }
	    /// <summary>
	    /// Imports soil classifiers from a file through fodObject. It reads the structure and data
	    /// versions from the file's VERSION_TABLE, checks them against the database, and on success
	    /// merges the file into the current data and saves it. Each log step is opened by
	    /// LogRecordAdd and closed by LogRecordCloseStep. It returns true only when the save and
	    /// the version update both complete.
	    /// </summary>
	    public static bool UpdateSoilClassifiers(string FileName, FormularFODClassifImport fodObject)
	    {
	        Soils soil = fodObject.LoadDataFromFOD(FileName);
            // A null result from LoadDataFromFOD means the file could not be read.
            if (soil == null)
            {
                fodObject.LogRecordAdd("Загрузка прервана из-за ошибок в ФОД", true);
                fodObject.LogRecordCloseStep();
                return false;
            }
            // Each version parameter must appear exactly once in the file; none or several stop
            // the import.
            DataRow[] rows = soil.VERSION_TABLE.Select("PARAM_NAME = 'FODSoilClassifStructVer'");
            if (rows.Length != 1)
            {
                fodObject.LogRecordAdd("Отсутсвеут информация о версии в ФОД", true);
                fodObject.LogRecordCloseStep();
                return false;
            }
            int structVer = Convert.ToInt32(rows[0]["VER_NUM"]);

            rows = soil.VERSION_TABLE.Select("PARAM_NAME = 'FODSoilClassifDataVer'");
            if (rows.Length != 1)
            {
                fodObject.LogRecordAdd("Отсутсвеут информация о версии в ФОД", true);
                fodObject.LogRecordCloseStep();
                return false;
            }
            int dataVer = Convert.ToInt32(rows[0]["VER_NUM"]);

	        // 0 allows the import; 1 to 3 pick the log message below.
	        int CheckResult = CheckSoilClassifVersion(structVer, dataVer);
            string msg = string.Empty;
	        switch (CheckResult)
	        {
	            case 1:
                    msg = "Информация о версии классификаторов грунтов отсутствует в БД. Загрузка прекращена.";
	                break;
                case 2:
                    msg = "Невозможно загрузить классификаторы грунтов. Необходимо обновление программы.";
	                break;
                case 3:
                    msg = "Невозможно загрузить классификаторы грунтов. Версия ФОД устарела.";
	                break;
	            case 0:
                    // The current database classifiers are loaded first and the file is merged on
                    // top, so rows are matched by primary key and the file's values win.
                    Soils currSoil = new Soils();
                    DBHelper.FillSoilClassifiers(currSoil);
                    currSoil.Merge(soil);
                    // The adjacency table is cleared and reloaded from the database with
                    // OverwriteChanges, which discards what the merge brought in. The file's
                    // adjacency rows are handled only by name through the commands below.
                    currSoil.CL_SOIL_SUBKIND_ADJ.Clear();
                    new CL_SOIL_SUBKIND_ADJTableAdapter(){
                                    Connection = { ConnectionString = DBEngine.connectionString} }.GetData()
                                    .CopyToDataTable(currSoil.CL_SOIL_SUBKIND_ADJ, LoadOption.OverwriteChanges); 

                    DataRow[] adjRows;
                    List<SqlCommand> fillCommands = new List<SqlCommand>();
                    string query;
                    string adjIds = string.Empty;
                    
                    // Every adjacency record is first set to 'H'. Records whose names appear in
                    // the file are set back to 'A' below, so records missing from the file stay
                    // 'H'.
                    query = @"update [Classif].[CL_SOIL_SUBKIND_ADJ] set STATUS = 'H'";
                    fillCommands.Add(DBEngine.CreateCommand(CommandType.Text, query)); // устанавливаем всем запись о смежных группах в статус - Неактуально
                    foreach (Soils.CL_SOIL_SUBKIND_ADJRow row in soil.CL_SOIL_SUBKIND_ADJ.Rows)
                    {
                        // Names are compared after trimming, each quote doubled for the Select filter.
                        adjRows = currSoil.CL_SOIL_SUBKIND_ADJ.Select(string.Format("SSA_NAME='{0}'", row.SSA_NAME.Trim().Replace("'", "''")));
                        // Only the first match's SSA_ID is collected.
                        if (adjRows.Length > 0)
                            adjIds += adjRows[0]["SSA_ID"] + ",";
                        else
                        {
                            // The new SSA_ID is one above the current maximum, computed in SQL
                            // under UPDLOCK. A missing description falls back to the name.
                            query = string.Format(@"insert [Classif].[CL_SOIL_SUBKIND_ADJ] (SSA_ID, SSA_NAME, SSA_DESCR, 
STATUS, CREATOR, DATE_CR) values((select coalesce(max(SSA_ID), 0) + 1 from [Classif].[CL_SOIL_SUBKIND_ADJ] with(UPDLOCK)),
@SSA_NAME, @SSA_DESCR, 'A', original_login(),  getdate())");
                            fillCommands.Add(DBEngine.CreateCommand(CommandType.Text, query, 
                                                 new string[]{"SSA_NAME", "SSA_DESCR"},
                                                 new object[] {row.SSA_NAME, row.IsSSA_DESCRNull() ? row.SSA_NAME : row.SSA_DESCR}));
                        }
                    }

                    // The reactivating update is added only when at least one name matched,
                    // because an empty IN list is not valid SQL.
                    if (!string.IsNullOrEmpty(adjIds))
                    {
                        query = @"update [Classif].[CL_SOIL_SUBKIND_ADJ] set STATUS = 'A' where SSA_ID in (" + adjIds.TrimEnd(',') + ")";
                        fillCommands.Add(DBEngine.CreateCommand(CommandType.Text, query)); // устанавливаем записи о смежных группах в статус - Актуально
                    }

                    // The commands run in list order: the bulk reset, then the inserts, then the
                    // reactivation.
                    DBEngine.ExecTran(fillCommands);

                    // Each table adapter gets its own connection built from
                    // DBEngine.connectionString, and UpdateAll writes the pending changes of the
                    // merged dataset. The adjacency table has no adapter here, so only the
                    // commands above change it.
                    TableAdapterManager tam = new TableAdapterManager();
                    tam.CL_FACTOR_TYPE_VAL_RANGETableAdapter = new CL_FACTOR_TYPE_VAL_RANGETableAdapter(){ Connection = new SqlConnection(DBEngine.connectionString)};
                    tam.CL_FACTOR_TYPE_VALUETableAdapter = new CL_FACTOR_TYPE_VALUETableAdapter(){ Connection = new SqlConnection(DBEngine.connectionString) };
                    tam.CL_FACTOR_TYPETableAdapter = new CL_FACTOR_TYPETableAdapter(){ Connection = new SqlConnection(DBEngine.connectionString) };
                    tam.CL_GEO_INDEXTableAdapter = new CL_GEO_INDEXTableAdapter(){ Connection = new SqlConnection(DBEngine.connectionString) };
                    tam.CL_PATTERNTableAdapter = new CL_PATTERNTableAdapter(){ Connection = new SqlConnection(DBEngine.connectionString) };
                    tam.CL_SOIL_CLASSTableAdapter = new CL_SOIL_CLASSTableAdapter(){ Connection = new SqlConnection(DBEngine.connectionString) };
                    tam.CL_SOIL_GROUP_FACTORTableAdapter = new CL_SOIL_GROUP_FACTORTableAdapter(){ Connection = new SqlConnection(DBEngine.connectionString) };
                    tam.CL_SOIL_GROUP_TYPETableAdapter = new CL_SOIL_GROUP_TYPETableAdapter(){ Connection = new SqlConnection(DBEngine.connectionString) };
                    tam.CL_SOIL_GROUPTableAdapter = new CL_SOIL_GROUPTableAdapter(){ Connection = new SqlConnection(DBEngine.connectionString) };
                    tam.CL_SOIL_KINDTableAdapter = new CL_SOIL_KINDTableAdapter(){ Connection = new SqlConnection(DBEngine.connectionString) };
                    tam.CL_SOIL_SUBKINDTableAdapter = new CL_SOIL_SUBKINDTableAdapter(){ Connection = new SqlConnection(DBEngine.connectionString) };
                    tam.CL_TEXTURE_PATTERNTableAdapter = new CL_TEXTURE_PATTERNTableAdapter() { Connection = new SqlConnection(DBEngine.connectionString) };
                    tam.CL_TEXTURETableAdapter = new CL_TEXTURETableAdapter() { Connection = new SqlConnection(DBEngine.connectionString) };
                    tam.CL_UNITTableAdapter = new CL_UNITTableAdapter(){ Connection = new SqlConnection(DBEngine.connectionString) };

                    fodObject.LogRecordAdd("Сохранение данных в БД", true);
                    tam.UpdateAll(currSoil);
                    fodObject.LogRecordCloseStep();

                    fodObject.LogRecordAdd("Обновление версии классификаторов грунтов", true);
                    // The stored data version changes only after UpdateAll returns, so the version
                    // stays as it was if saving throws.
                    UpdateSoilClassifDataVer(dataVer);
                    fodObject.LogRecordCloseStep();
                    return true;
	        }
            // Reached for results 1 to 3; each logs its message and returns false.
            fodObject.LogRecordAdd(msg, true);
            fodObject.LogRecordCloseStep();

            return false;
	    }

        /// <summary>
        /// Compares a file's versions with those stored as active termins of classifier 300. It
        /// returns 1 when either stored version is missing or duplicated, 2 when the structure
        /// versions differ, 3 when the stored data version is newer than the file's, and 0
        /// otherwise. Example: stored data 5 with file 4 gives 3, while file 5 or 6 gives 0, so the
        /// same version can be loaded again.
        /// </summary>
        public static int CheckSoilClassifVersion(int structVer, int dataVer)   
        {
            DataTable dt = DBEngine.GetDataTable(
                @"select CLT_DATA.value('(val_nmb)[1]', 'decimal') from Classif.CL_TERMIN where cl_id = 300 
						   and CLT_DATA.value('(Unid)[1]', 'varchar(200)') = 'FODSoilClassifStructVer' and [STATUS] = 'A'");
            if (dt.Rows.Count != 1)
                return 1;
            if (Convert.ToInt32(dt.Rows[0][0]) != structVer)
                return 2;

            dt = DBEngine.GetDataTable(
                @"select CLT_DATA.value('(val_nmb)[1]', 'decimal') from Classif.CL_TERMIN where cl_id = 300 
						   and CLT_DATA.value('(Unid)[1]', 'varchar(200)') = 'FODSoilClassifDataVer' and [STATUS] = 'A'");
            if (dt.Rows.Count != 1)
                return 1;
            if (Convert.ToInt32(dt.Rows[0][0]) > dataVer)
                return 3;

            return 0;
        }

        private static void UpdateSoilClassifDataVer(int ver)
        {
            string query = @"update [Classif].[CL_TERMIN] set CLT_DATA.modify ('replace value of (val_nmb[1]/text())[1] with sql:variable(""@dataVer"")') where [CL_ID] = 300 and CLT_DATA.value('(Unid)[1]', 'varchar(200)') = 'FODSoilClassifDataVer' and [STATUS] = 'A'";
            DBEngine.ExecCommand(CommandType.Text, query, new[]{"@dataVer"}, new object[]{ver});
        }
        
        /// <summary>
        /// True when the organisation is an executor in Main.Orders or a recipient in
        /// Main.Fund_out. Each branch yields at most one row, so at most two rows come back.
        /// </summary>
        public static bool OrgRefsExists(int OrgId)
        {
            string query ="select top 1 1 from Main.Orders where CLT_ID_EXECUTOR="
                + " @OrgId union all "
                + "select top 1 1 from Main.Fund_out where CLT_ID_OUT_REC="
                + "@OrgId";
            return DBEngine.GetDataTable(CommandType.Text, query, new string[] { "OrgId" },
                new object[] { OrgId }).Rows.Count > 0;
        }
        /// <summary>
        /// Removes line breaks instead of turning them into spaces, trims the ends, then collapses
        /// runs of spaces. Example: "a\n  b   c" becomes "a b c". Tabs are left as they are, and a
        /// null termin throws.
        /// </summary>
        public static string CorrectTermin(string termin)
        {
            string term = termin.Replace("\n", "").Replace("\r", "").Trim();
            while (term.Contains("  "))
            {
                term = term.Replace("  ", " ");
            }
            return term;
        }
        /// <summary>
        /// Returns the two coefficients for a sample size. Counts below 3 give 0 for both. Counts 3
        /// to 20 are used as they are; 21–22 map to 20, 23–27 to 25, 28–35 to 30, 36–50 to 40, and
        /// anything above 50 to 60. Example: 33 looks up 30. Both stay 0 unless exactly one active
        /// termin of classifier 212 has that K_val.
        /// </summary>
        public static void GetValuesFromE2(int num, out double koef095, out double koef085)
        {
            koef085 = 0;
            koef095 = 0;
            if (num < 3) return;
            int N = 0;

            if (num >= 3 && num <= 20) N = num;
            else if (num > 20 && num <=22) N = 20;
            else if (num > 22 && num <= 27) N = 25;
            else if (num > 27 && num <= 35) N = 30;
            else if (num > 35 && num <= 50) N = 40;
            else if (num > 50) N = 60;

            DataTable dt = DBEngine.GetDataTable(
				@"select CLT_DATA.value('(c085)[1]', 'float'), CLT_DATA.value('(c095)[1]', 'float') 
						   from Classif.CL_TERMIN where cl_id = 212 
						   and CLT_DATA.value('(K_val)[1]', 'decimal') = " + N + " and [STATUS] = 'A'");
            if (dt.Rows.Count != 1) return;
            // The first query column is c085 and the second is c095, which is the reverse of the
            // out parameter order.
            koef085 = Convert.ToDouble(dt.Rows[0][0]);
            koef095 = Convert.ToDouble(dt.Rows[0][1]);
        }

        /// <summary>
        /// Grades steel corrosion by one value. For electrical resistance, below 20 is high, above
        /// 50 is low, and 20 to 50 inclusive is medium. For the other measure, up to 0.05 is low,
        /// above 0.2 is high, and anything between is medium. Example: resistance 30 gives medium.
        /// </summary>
        public static string GetValuesFromCorrSteel(bool isElResist, double val)
        {
            if (isElResist)
            {
                if (val < 20) return "высокая";
                else if (val > 50) return "низкая";
                else return "средняя";
            }
            else
            {
                if (val <= 0.05) return "низкая";
                else if (val > 0.2) return "высокая";
                else return "средняя";
            }
        }

        /// <summary>
        /// Grades each input into its own slot of a 12-element array: 0 HCO3, 1 pH, 2 CO2, 3 SO4, 4
        /// and 8 pH on two other scales, 5 hardness, 6 hum, 7 NO3, 9 Cl, 10 Fe, 11 Cl_for_arm. A
        /// slot stays null when its input is out of range: slots 0 to 2 need a value of 0 or more,
        /// the rest need more than 0. isWater picks the threshold set; slot 5 is filled only for
        /// water, slot 11 only otherwise.
        /// </summary>
        public static string[] GetValuesCorrosiveGround(double SO4, double HCO3, double pH, double CO2, double hard, double hum, double NO3, double Cl, double Cl_for_arm, double Fe, bool filtrKoeff, bool isWater)
        {
            string[] corrGround = new string[12];
            // HCO3 is graded low only when filtrKoeff is set and it is below 1.05; otherwise it
            // stays non-aggressive.
            if (HCO3 >= 0)
            {
                corrGround[0] = "неагрес";
                if (filtrKoeff && (HCO3 < 1.05)) corrGround[0] = "низкая";
            }

            if (pH >= 0)
            {
                // Slots 0 to 2 use the spelling "неагрес", while slots 3 and 11 in the non-water
                // case use "неагр", so a caller comparing the strings must know both.
                corrGround[1] = "неагрес";
                if (filtrKoeff)
                {
                    if (pH <= 4) corrGround[1] = "высокая";
                    else if (pH <= 5) corrGround[1] = "средняя";
                    else if (pH <= 6.5) corrGround[1] = "низкая";
                }
                else
                {
                    // Without filtrKoeff, pH is divided and concentrations multiplied by 1.3
                    // before the same thresholds. Example: pH 7.8 gives 6.0, which rates low.
                    if (pH / 1.3 <= 4) corrGround[1] = "высокая";
                    else if (pH / 1.3 <= 5) corrGround[1] = "средняя";
                    else if (pH / 1.3 <= 6.5) corrGround[1] = "низкая";
                }
            }

            // CO2 up to 15 stays non-aggressive. Without filtrKoeff, the value is scaled by 1.3
            // first; example: 12 becomes 15.6, which is low.
            if (CO2 >= 0)
            {
                corrGround[2] = "неагрес";
                if (filtrKoeff)
                {
                    if (CO2 > 15 && CO2 <= 40) corrGround[2] = "низкая";
                    else if (CO2 > 40 && CO2 <= 100) corrGround[2] = "средняя";
                }
                else
                {
                    if (CO2 * 1.3 > 15 && CO2 * 1.3 <= 40) corrGround[2] = "низкая";
                    else if (CO2 * 1.3 > 40 && CO2 * 1.3 <= 100) corrGround[2] = "средняя";
                }
            }

            // For water, the SO4 bands depend on HCO3: below 3 they start at 250, from 3 to below
            // 6 at 500, and from 6 at 1000. Example: SO4 600 with HCO3 4 and filtrKoeff is low;
            // without filtrKoeff it becomes 780, which is still low.
            if (isWater)
            {
                // Both SO4 and HCO3 must be given, or slot 3 stays null.
                if (SO4 >= 0 && HCO3 >= 0)
                {
                    corrGround[3] = "неагрес";

                    if (HCO3 < 3)
                    {
                        if (filtrKoeff)
                        {
                            if (SO4 > 250 && SO4 <= 500) corrGround[3] = "низкая";
                            else if (SO4 > 500 && SO4 <= 1000) corrGround[3] = "средняя";
                            else if (SO4 > 1000) corrGround[3] = "высокая";
                        }
                        else
                        {
                            if (SO4 * 1.3 > 250 && SO4 * 1.3 <= 500) corrGround[3] = "низкая";
                            else if (SO4 * 1.3 > 500 && SO4 * 1.3 <= 1000) corrGround[3] = "средняя";
                            else if (SO4 * 1.3 > 1000) corrGround[3] = "высокая";
                        }
                    }
                    else if (HCO3 < 6)
                    {
                        if (filtrKoeff)
                        {
                            if (SO4 > 500 && SO4 <= 1000) corrGround[3] = "низкая";
                            else if (SO4 > 1000 && SO4 <= 1200) corrGround[3] = "средняя";
                            else if (SO4 > 1200) corrGround[3] = "высокая";
                        }
                        else
                        {
                            if (SO4 * 1.3 > 500 && SO4 * 1.3 <= 1000) corrGround[3] = "низкая";
                            else if (SO4 * 1.3 > 1000 && SO4 * 1.3 <= 1200) corrGround[3] = "средняя";
                            else if (SO4 * 1.3 > 1200) corrGround[3] = "высокая";
                        }
                    }
                    else
                    {
                        if (filtrKoeff)
                        {
                            if (SO4 > 1000 && SO4 <= 1200) corrGround[3] = "низкая";
                            else if (SO4 > 1200 && SO4 <= 1500) corrGround[3] = "средняя";
                            else if (SO4 > 1500) corrGround[3] = "высокая";
                        }
                        else
                        {
                            if (SO4 * 1.3 > 1000 && SO4 * 1.3 <= 1200) corrGround[3] = "низкая";
                            else if (SO4 * 1.3 > 1200 && SO4 * 1.3 <= 1500) corrGround[3] = "средняя";
                            else if (SO4 * 1.3 > 1500) corrGround[3] = "высокая";
                        }
                    }
                }
            }
            else
            {
                // For ground, HCO3 and filtrKoeff play no part: up to 500 is non-aggressive, up to
                // 1000 low, up to 1500 medium, and anything above is high.
                if (SO4 > 0)
                {
                    if (SO4 <= 500) corrGround[3] = "неагр";
                    else if (SO4 <= 1000) corrGround[3] = "низкая";
                    else if (SO4 <= 1500) corrGround[3] = "средняя";
                    else corrGround[3] = "высокая";
                }
            }

            // Slot 4 uses the same pH bands in both branches: above 6.5 up to 7.5 is low, below 5
            // or above 9 is high, and the rest is medium.
            if (isWater)
            {
                if (pH > 0)
                {
                    if (pH > 6.5 && pH <= 7.5) corrGround[4] = "низкая";
                    else if (pH < 5 || pH > 9) corrGround[4] = "высокая";
                    else corrGround[4] = "средняя";
                }

                // Hardness is graded the other way round: above 5.3 is low, 3 to 5.3 medium, and
                // below 3 high.
                if (hard > 0)
                {
                    if (hard > 5.3) corrGround[5] = "низкая";
                    else if (hard >= 3 && hard <= 5.3) corrGround[5] = "средняя";
                    else corrGround[5] = "высокая";
                }

                // For water, hum up to 20 is low, up to 40 medium, and above that high.
                if (hum > 0)
                {
                    if (hum <= 20) corrGround[6] = "низкая";
                    else if (hum > 20 && hum <= 40) corrGround[6] = "средняя";
                    else corrGround[6] = "высокая";
                }

                if (NO3 > 0)
                {
                    if (NO3 <= 10) corrGround[7] = "низкая";
                    else if (NO3 > 10 && NO3 <= 20) corrGround[7] = "средняя";
                    else corrGround[7] = "высокая";
                }
            }
            else
            {
                if (pH > 0)
                {
                    if (pH > 6.5 && pH <= 7.5) corrGround[4] = "низкая";
                    else if (pH < 5 || pH > 9) corrGround[4] = "высокая";
                    else corrGround[4] = "средняя";
                }

                // For ground, hum and NO3 use fractional bands: hum up to 0.01 is low and up to
                // 0.02 medium, NO3 up to 0.0001 is low and up to 0.001 medium.
                if (hum > 0)
                {
                    if (hum <= 0.01) corrGround[6] = "низкая";
                    else if (hum > 0.01 && hum <= 0.02) corrGround[6] = "средняя";
                    else corrGround[6] = "высокая";
                }

                if (NO3 > 0)
                {
                    if (NO3 <= 0.0001) corrGround[7] = "низкая";
                    else if (NO3 > 0.0001 && NO3 <= 0.001) corrGround[7] = "средняя";
                    else corrGround[7] = "высокая";
                }
            }

            // Slot 8 uses different pH bands: above 6 up to 7.5 is low, below 4.5 or above 8.5 is
            // high, and the rest is medium.
            if (isWater)
            {
                if (pH > 0)
                {
                    if (pH > 6 && pH <= 7.5) corrGround[8] = "низкая";
                    else if (pH < 4.5 || pH > 8.5) corrGround[8] = "высокая";
                    else corrGround[8] = "средняя";
                }

                // For water, Cl up to 5 is low and up to 50 medium; Fe up to 1 is low and up to 10
                // medium.
                if (Cl > 0)
                {
                    if (Cl <= 5) corrGround[9] = "низкая";
                    else if (Cl > 5 && Cl <= 50) corrGround[9] = "средняя";
                    else corrGround[9] = "высокая";
                }

                if (Fe > 0)
                {
                    if (Fe <= 1) corrGround[10] = "низкая";
                    else if (Fe > 1 && Fe <= 10) corrGround[10] = "средняя";
                    else corrGround[10] = "высокая";
                }
            }
            else
            {
                if (pH > 0)
                {
                    if (pH > 6 && pH <= 7.5) corrGround[8] = "низкая";
                    else if (pH < 4.5 || pH > 8.5) corrGround[8] = "высокая";
                    else corrGround[8] = "средняя";
                }

                // For ground, Cl up to 0.001 is low and up to 0.005 medium; Fe up to 0.002 is low
                // and up to 0.01 medium.
                if (Cl > 0)
                {
                    if (Cl <= 0.001) corrGround[9] = "низкая";
                    else if (Cl > 0.001 && Cl <= 0.005) corrGround[9] = "средняя";
                    else corrGround[9] = "высокая";
                }

                if (Fe > 0)
                {
                    if (Fe <= 0.002) corrGround[10] = "низкая";
                    else if (Fe > 0.002 && Fe <= 0.01) corrGround[10] = "средняя";
                    else corrGround[10] = "высокая";
                }
            }

            // Cl_for_arm is graded only for ground, on bands 250, 500 and 1000.
            if (!isWater && Cl_for_arm > 0)
            {
                if (Cl_for_arm <= 250) corrGround[11] = "неагр";
                else if (Cl_for_arm <= 500) corrGround[11] = "низкая";
                else if (Cl_for_arm <= 1000) corrGround[11] = "средняя";
                else corrGround[11] = "высокая";
            }

            return corrGround;
        }

        /// <summary>
        /// Returns the termin name for the id, or an empty string when no row matches. Status is
        /// not checked.
        /// </summary>
        public static string GetOrgNameById(int org_id)
        {
            string query = "select clt_name from Classif.cl_termin where clt_id = @org_id";
            DataTable dt = DBEngine.GetDataTable(CommandType.Text, query, new string[] { "org_id" },
                new object[] { org_id });
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0][0].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the import records kept for a classifier, including the original code and id and
        /// the source files.
        /// </summary>
        public static DataTable GetTerminInitialCode(int CL_ID)
        {
            string query = "select CLT_ID, INITIAL_CODE, INITIAL_ID, SOURCE_FILES from Admin.GEO_CLASSIF_IMPORT_INFO where CL_ID = @CL_ID";
            return DBEngine.GetDataTable(CommandType.Text, query, new string[] { "CL_ID" }, new object[] { CL_ID });
        }

        /// <summary>
        /// INITIAL_DATA is cut to its first 2000 characters, and CREATOR is set to
        /// CommonUtils.CurrentUserID. A null INITIAL_DATA throws on the length check.
        /// </summary>
        public static void InsertGeoClassifImportInfo(int CL_ID, int CLT_ID, int INITIAL_CODE, int PROCESS_ID, string INITIAL_DATA, string RESULT)
        {
            if (INITIAL_DATA.Length > 2000) INITIAL_DATA = INITIAL_DATA.Substring(0, 2000);
            string query = @"insert into Admin.GEO_CLASSIF_IMPORT_INFO (CL_ID, CLT_ID, INITIAL_CODE, PROCESS_ID, INITIAL_DATA, CREATOR, RESULT) values (@CL_ID, @CLT_ID, @INITIAL_CODE, @PROCESS_ID, @INITIAL_DATA, @CREATOR, @RESULT)";
            DBEngine.ExecCommand(CommandType.Text, query, new string[] { "CL_ID", "CLT_ID", "INITIAL_CODE", "PROCESS_ID", "INITIAL_DATA", "CREATOR", "RESULT" },
                new object[] { CL_ID, CLT_ID, INITIAL_CODE, PROCESS_ID, INITIAL_DATA, CommonUtils.CurrentUserID, RESULT });
        }

        /// <summary>
        /// True when the same initial data has already been recorded for the classifier under a
        /// different process id. Records from the current run are therefore not counted.
        /// </summary>
        public static bool HasEntryByInitialData(string INITIAL_DATA, int CL_ID, int PROCESS_ID)
        {
            string query = @"select count(*) from  Admin.GEO_CLASSIF_IMPORT_INFO where INITIAL_DATA = @INITIAL_DATA and CL_ID = @CL_ID and PROCESS_ID != @PROCESS_ID";
            return Convert.ToInt32(DBEngine.GetDataTable(CommandType.Text, query, new string[] { "INITIAL_DATA", "CL_ID", "PROCESS_ID" },
                new object[] { INITIAL_DATA, CL_ID, PROCESS_ID }).Rows[0][0]) > 0;
        }

        /// <summary>
        /// Same as the shorter overload, and also stores INITIAL_ID and SOURCE_FILES, cut to 500
        /// characters.
        /// </summary>
        public static void InsertGeoClassifImportInfo(int CL_ID, int CLT_ID, int INITIAL_CODE, int PROCESS_ID, string INITIAL_DATA, string RESULT, int INITIAL_ID, string SOURCE_FILES)
        {
            if (INITIAL_DATA.Length > 2000) INITIAL_DATA = INITIAL_DATA.Substring(0, 2000);
            if (SOURCE_FILES.Length > 500) SOURCE_FILES = SOURCE_FILES.Substring(0, 500);
            string query = @"insert into Admin.GEO_CLASSIF_IMPORT_INFO (CL_ID, CLT_ID, INITIAL_CODE, PROCESS_ID, INITIAL_DATA, CREATOR, RESULT, INITIAL_ID, SOURCE_FILES) 
                                values (@CL_ID, @CLT_ID, @INITIAL_CODE, @PROCESS_ID, @INITIAL_DATA, @CREATOR, @RESULT, @INITIAL_ID, @SOURCE_FILES)";
            DBEngine.ExecCommand(CommandType.Text, query, 
                new string[] { "CL_ID", "CLT_ID", "INITIAL_CODE", "PROCESS_ID", "INITIAL_DATA", "CREATOR", "RESULT", "INITIAL_ID", "SOURCE_FILES" },
                new object[] { CL_ID, CLT_ID, INITIAL_CODE, PROCESS_ID, INITIAL_DATA, CommonUtils.CurrentUserID, RESULT, INITIAL_ID, SOURCE_FILES });
        }
        /// <summary>
        /// Returns the first id recorded for the original code. Records whose CLT_ID is -1 are
        /// excluded, and -1 is also what this method returns when nothing is found.
        /// </summary>
        public static int GetIdFromClassifImportInfo(int cl_id, int initial_code)
        {
            string query = @"select clt_id from Admin.GEO_CLASSIF_IMPORT_INFO where cl_id = @CL_ID and initial_code = @INITIAL_CODE and CLT_ID != -1";
            DataTable dt = DBEngine.GetDataTable(CommandType.Text, query, new string[] { "CL_ID", "INITIAL_CODE" }, 
                                                                          new object[] { cl_id, initial_code });
            if (dt.Rows.Count > 0)
            {
                return Convert.ToInt32(dt.Rows[0][0]);
            }
            return -1;
        }

        /// <summary>
        /// Both purpose lookups lowercase CLT_NAME in SQL and compare it with a fixed lowercase
        /// name in classifier 3. They return the first active match, or -1.
        /// </summary>
        public static int GetOrderPurpForGeoItem()
        {
            int id = -1;
            DataTable dt = DBEngine.GetDataTable("select clt_id from Classif.CL_TERMIN where CL_ID = 3 and lower(CLT_NAME) = 'создано при конвертации работ модуля геопункты' and status = 'A'");
            if (dt.Rows.Count > 0)
            {
                return Convert.ToInt32(dt.Rows[0][0]);
            }
            return id;
        }

        public static int GetOrderPurpForPlan()
        {
            int id = -1;
            DataTable dt = DBEngine.GetDataTable("select clt_id from Classif.CL_TERMIN where CL_ID = 3 and lower(CLT_NAME) = 'создано при конвертации планшетов модуля пхцтп' and status = 'A'");
            if (dt.Rows.Count > 0)
            {
                return Convert.ToInt32(dt.Rows[0][0]);
            }
            return id;
        }

        /// <summary>
        /// work_kind 1 to 4 picks a fixed name. Any other value leaves the name empty, so the query
        /// compares against an empty string.
        /// </summary>
        public static int GetOrderWorkKindForGeoItem(int work_kind)
        {
            int id = -1;
            string work_name = string.Empty;
            switch (work_kind)
            {
                case 1:
                    work_name = "гп_триангуляция";
                    break;
                case 2:
                    work_name = "гп_полигонометрия";
                    break;
                case 3:
                    work_name = "гп_нивелирование";
                    break;
                case 4:
                    work_name = "гп_неизвестен";
                    break;
            }
            DataTable dt = DBEngine.GetDataTable("select clt_id from Classif.CL_TERMIN where CL_ID = 2 and lower(CLT_NAME) = '" + work_name + "' and status = 'A'");
            if (dt.Rows.Count > 0)
            {
                return Convert.ToInt32(dt.Rows[0][0]);
            }
            return id;
        }

        /// <summary>
        /// Returns the first active termin in classifier 2 whose name contains the fixed substring,
        /// or -1.
        /// </summary>
        public static int GetUnknownWorkKind()
        {
            DataTable dt = DBEngine.GetDataTable("select clt_id from Classif.CL_TERMIN where CL_ID = 2 and lower(CLT_NAME) like '%неизвест%' and status = 'A'");
            if (dt.Rows.Count > 0)
            {
                return Convert.ToInt32(dt.Rows[0][0]);
            }
            return -1;
        }

        /// <summary>
        /// Fills the editor's repository item.
        /// </summary>
        public static void FillComboFromTermin(ImageComboBoxEdit cmb, int cl_id, bool hasNullValue = false)
        {
            FillComboFromTermin(cmb.Properties, cl_id, hasNullValue);
        }

        /// <summary>
        /// Appends items without clearing those already there. An optional first item has a null
        /// value. Each termin shows its CLT_NAME and stores the value of column cmbVal, which is
        /// CLT_ID by default.
        /// </summary>
        public static void FillComboFromTermin(RepositoryItemImageComboBox cmb, int cl_id, bool hasNullValue = false, string cmbVal = "CLT_ID")
        {
            DataTable dtTerm = DBHelper.GetAllTermins(cl_id.ToString());
            string columnDescr = "CLT_NAME";
            if (hasNullValue)
            {
                cmb.Items.Add(new ImageComboBoxItem("<нет>", null));
            }
            foreach (DataRow dataRow in dtTerm.Rows)
            {
                ImageComboBoxItem itemCmb = new ImageComboBoxItem();
                itemCmb.Description = dataRow[columnDescr].ToString();
                itemCmb.Value = dataRow[cmbVal];
                cmb.Items.Add(itemCmb);
            }
        }

        /// <summary>
        /// Returns one above the largest recorded process id. Example: a maximum of 4 gives 5. With
        /// no records the maximum is NULL, its text is empty, TryParse fails and sets the value to
        /// 0, so the first run gets 0.
        /// </summary>
        public static int GetProcessIdForGeoImport()
        {
            int process_id = 0;
            if (int.TryParse(DBEngine.GetDataTable("select max(process_id)  FROM Admin.GEO_CLASSIF_IMPORT_INFO").Rows[0][0].ToString(), out process_id))
            {
                return ++process_id;
            }
            return process_id;
        }

        /// <summary>
        /// Reads the first matching row's ID. A failed parse makes TryParse set id to 0, so -1 does
        /// not survive, and an empty result throws on Rows[0].
        /// </summary>
        public static int GetCoordSysMSK64Id()
        {
            int id = -1;
            int.TryParse( DBEngine.GetDataTable("select ID from Classif.CL_COORDSYS where CS_NAME like '%МСК-1964%'").Rows[0][0].ToString(), out id);
            return id;
        }

        /// <summary>
        /// Same pattern as above, for the altitude system in classifier 17: 0 on a failed parse and
        /// an exception when nothing matches.
        /// </summary>
        public static int GetAltSysBaltId()
        {
            int id = -1;
            int.TryParse(DBEngine.GetDataTable("select CLT_ID from Classif.CL_TERMIN where CL_ID = 17 AND CLT_NAME like '%Балтийская%'").Rows[0][0].ToString(), out id);
            return id;
        }

        /// <summary>
        /// Exact, case-sensitive name match among active termins; -1 when none.
        /// </summary>
        public static int GetTerminByName(int cl_id, string name)
        {
            string query = @"select clt_id from Classif.cl_termin where cl_id = @CL_ID and clt_name = @CLT_NAME and STATUS = 'A'";
            DataTable dt = DBEngine.GetDataTable(CommandType.Text, query, new string[] { "CL_ID", "CLT_NAME" }, new object[] { cl_id, name });
            if (dt.Rows.Count > 0)
            {
                return Convert.ToInt32(dt.Rows[0][0]);
            }
            return -1;
        }

        /// <summary>
        /// Lowercases both sides, so the match ignores case.
        /// </summary>
        public static int GetTerminByNameIgnoreCase(int cl_id, string name)
        {
            string query = @"select clt_id from Classif.cl_termin where cl_id = @CL_ID and lower(clt_name) = @CLT_NAME and STATUS = 'A'";
            DataTable dt = DBEngine.GetDataTable(CommandType.Text, query, new string[] { "CL_ID", "CLT_NAME" }, new object[] { cl_id, name.ToLower() });
            if (dt.Rows.Count > 0)
            {
                return Convert.ToInt32(dt.Rows[0][0]);
            }
            return -1;
        }

        /// <summary>
        /// Also requires the termin's type_center value to equal netTypeCltId; -1 when nothing
        /// matches.
        /// </summary>
        public static int GetTypeCenterOrSignByNameAndNetType(int cl_id, string name, int netTypeCltId)
        {
            string query = @"select clt_id from Classif.cl_termin where cl_id = @CL_ID and clt_name = @CLT_NAME and CLT_DATA.value('(type_center)[1]', 'varchar(200)') = @NET_TYPE and STATUS = 'A'";
           
            DataTable dt = DBEngine.GetDataTable(CommandType.Text, query, new string[] { "CL_ID", "CLT_NAME", "NET_TYPE" }
                                                                       , new object[] { cl_id, name, netTypeCltId });
            if (dt.Rows.Count > 0)
            {
                return Convert.ToInt32(dt.Rows[0][0]);
            }
            return -1;
        }

        /// <summary>
        /// Returns the prefix id whose name is the fixed city name, or -1.
        /// </summary>
        public static int GetPrfIdSpb()
        {
            DataTable dt = DBEngine.GetDataTable("select prf_id from Classif.PREFIKS where prf_name = 'Санкт-Петербург'");
            if (dt.Rows.Count > 0)
            {
                return Convert.ToInt32(dt.Rows[0][0]);
            }
            return -1;
        }

        public static DataTable GetUnitsForCoordSys()
        {
            return DBEngine.GetDataTable("select CLU_ID, CLU_NOTE from Classif.CL_UNIT where clu_id in (5, 12)");
        }

        public static DataTable GetSysTypeForCoordSys()
        {
            return DBEngine.GetDataTable("select ID, CS_NAME from Classif.CL_COORDSYS where IS_ACTUAL = 1");
        }

        /// <summary>
        /// Both link lookups need exactly one active termin with the given Unid in classifier 7.
        /// Otherwise they show a warning and return an empty string.
        /// </summary>
        public static string GetDocLinkStart()
        {
            DataTable dt = DBEngine.GetDataTable(@"SELECT CLT_DATA.value('(val_str)[1]', 'varchar(200)') from Classif.CL_TERMIN 
							WHERE CL_ID = 7 AND CLT_DATA.value('(Unid)[1]', 'varchar(200)') = 'ESEDDocHyperLinkStart' and STATUS = 'A'");
            if (dt.Rows.Count != 1)
            {
                ShowMessage.ShowWarning("Невозможно получить сведения из таблицы классификаторов.");
                return string.Empty;
            }
            else
                return dt.Rows[0][0].ToString();
        }

        public static string GetDocLinkEnd()
        {
            DataTable dt = DBEngine.GetDataTable(@"SELECT CLT_DATA.value('(val_str)[1]', 'varchar(200)') from Classif.CL_TERMIN 
							WHERE CL_ID = 7 AND CLT_DATA.value('(Unid)[1]', 'varchar(200)') = 'ESEDDocHyperLinkEnd' and STATUS = 'A'");
            if (dt.Rows.Count != 1)
            {
                ShowMessage.ShowWarning("Невозможно получить сведения из таблицы классификаторов.");
                return string.Empty;
            }
            else
                return dt.Rows[0][0].ToString();
        }

        /// <summary>
        /// Builds the code "fs{scale}_{type}", for example "fs500_4", and returns the storage_name
        /// of the first active termin in classifier 24 with that code, or an empty string.
        /// </summary>
        public static string GetLeftPartOfPlanshetFilePath(int scale_id, int type)
        {
            string res = string.Empty;
            string code = "fs" + scale_id + "_" + type;
            DataTable dt = DBEngine.GetDataTable(@"SELECT CLT_DATA.value('(storage_name)[1]', 'varchar(250)') from Classif.CL_TERMIN WHERE CL_ID = 24 AND CLT_DATA.value('(code)[1]', 'varchar(50)') = '" + code + "' and STATUS = 'A'");
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0][0].ToString();
            }
            return res;
        }

        /// <summary>
        /// Builds a tablet file path. The first two digits of num are the row and the next two the
        /// column, and their parity picks the storage prefix: both even gives 4, only the row even
        /// gives 2, only the column even gives 1, and both odd gives 3. A wrong length, a scale
        /// other than 500 or 2000, or non-numeric digits give an empty string.
        /// </summary>
        public static string GeneratePlanshetPath(string num, int scaleId)
        {
            int col;
            int row;
            bool colEven;
            bool rowEven;
            int leftPart;
            switch (scaleId)
            {
                case 500:
                    // Scale 500 needs a 10-character number. Example: "1234567890" has row 12 and
                    // column 34, both even, so the prefix is 4 and the path is the prefix plus
                    // "1234\1234567\12346790".
                    if (num.Length != 10) break;
                    string firstPart = num.Substring(0, 2);
                    string secondPart = num.Substring(2, 2);
                    if (!int.TryParse(firstPart, out row)) return string.Empty;
                    if (!int.TryParse(secondPart, out col)) return string.Empty;
                    colEven = col % 2 == 0;
                    rowEven = row % 2 == 0;
                    if (rowEven && colEven) leftPart = 4;
                    else if (rowEven && !colEven) leftPart = 2;
                    else if (!rowEven && colEven) leftPart = 1;
                    else leftPart = 3;

                    // With no stored prefix for the code, the path starts directly with the number
                    // folders.
                    string retVal = GetLeftPartOfPlanshetFilePath(scaleId, leftPart);
                    // Index 7 is removed before index 4, so both removals act on the original
                    // positions.
                    retVal += num.Substring(0, 4) + "\\" + num.Substring(0, 7) + "\\" + num.Remove(7, 1).Remove(4, 1);
                    return retVal;
                case 2000:
                    // Scale 2000 needs 7 characters. Example: "1357246" has row 13 and column 57,
                    // both odd, so the prefix is 3 and the path is the prefix plus "1357\1357246".
                    if (num.Length != 7) break;
                    firstPart = num.Substring(0, 2);
                    secondPart = num.Substring(2, 2);
                    if (!int.TryParse(firstPart, out row)) return string.Empty;
                    if (!int.TryParse(secondPart, out col)) return string.Empty;
                    colEven = col % 2 == 0;
                    rowEven = row % 2 == 0;
                    if (rowEven && colEven) leftPart = 4;
                    else if (rowEven && !colEven) leftPart = 2;
                    else if (!rowEven && colEven) leftPart = 1;
                    else leftPart = 3;

                    retVal = GetLeftPartOfPlanshetFilePath(scaleId, leftPart);
                    retVal += num.Substring(0, 4) + "\\" + num.Substring(0, 7);
                    return retVal;
                default:
                    break;
            }
            return string.Empty;
        }

        /// <summary>
        /// Takes the next value of Main.SEQ_GBASE_NETWORK, falling back to 1 when no row is
        /// returned.
        /// </summary>
        public static int GetNetworkIdForInsert()
        {
            DataTable dt = DBEngine.GetDataTable("SELECT NEXT VALUE FOR Main.SEQ_GBASE_NETWORK");
            if (dt.Rows.Count > 0)
            {
                return Convert.ToInt32(dt.Rows[0][0]);
            }
            return 1;
        }
		#endregion
	}
}
