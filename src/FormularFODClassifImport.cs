/*
 * Loads an XML data file into a Soils dataset after two checks, and reports progress through a
 * Logging object that writes rows into a grid-bound log table. LoadDataFromFOD first compares the
 * root element's namespace with the dataset's namespace. It then validates the document against a
 * schema generated from the dataset itself, and reads data only when no validation event fired.
 * Each failure adds a log row and closes it at once, using the row number kept in iStep. The log
 * field must be assigned before any logging call, because the constructor leaves it unset.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using DevExpress.XtraEditors;

namespace NorroTix
{
    public class FormularFODClassifImport
    {
        /// <summary>
        /// A single dataset reused by every call; its Namespace drives the format check and its
        /// schema drives validation.
        /// </summary>
        readonly Soils ds;
        public bool HasErrors { get; private set; }
        public Logging log;
        /// <summary>
        /// Number of the most recently added log row; LogRecordCloseStep closes this row.
        /// </summary>
        public int iStep;

        public FormularFODClassifImport()
        {
            ds = new Soils();
        }

        #region methods - public
        public Soils LoadDataFromFOD(string FileName)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(FileName);
            if (xmlDoc.DocumentElement == null || ds.Namespace != xmlDoc.DocumentElement.NamespaceURI)
            {
                LogRecordAdd("Обнаружены ошибки в выбранном ФОД. Формат ФОД не соответствует задаче.", true);
                LogRecordCloseStep();
                return null;
            }

            // Reset before validating, because MyValidationEvent only ever sets it to true, so
            // errors from an earlier file would otherwise persist.
            HasErrors = false;
            StringWriter stringWriter = new StringWriter();
            // The schema comes from writing the dataset's schema to a string and reading it back;
            // problems in the schema itself also reach MyValidationEvent.
            ds.WriteXmlSchema(stringWriter);
            System.Xml.Schema.XmlSchema schema = System.Xml.Schema.XmlSchema.Read(new StringReader(stringWriter.ToString()), MyValidationEvent);
            xmlDoc.Schemas.Add(schema);
            // With a handler supplied, validation problems go to MyValidationEvent instead of
            // being thrown.
            xmlDoc.Validate(MyValidationEvent);

            if (HasErrors)
            {
                LogRecordAdd("Обнаружены ошибки в выбранном ФОД. Возможно, формат ФОД не соответствует задаче.", true);
                LogRecordCloseStep();
                return null;
            }

            XmlReaderSettings readerSettings = new XmlReaderSettings();
            readerSettings.DtdProcessing = DtdProcessing.Parse;
            readerSettings.XmlResolver = null;
            using (XmlReader reader = XmlReader.Create(FileName, readerSettings))
            {
                // Cleared first so rows from a previously loaded file are not mixed in.
                ds.Clear();
                ds.ReadXml(reader);
            }

            // The same Soils instance is returned on every call, holding only this file's rows.
            return ds;
        }


        #endregion methods - public

        #region methods - private
        /// <summary>
        /// Any event, warnings included, marks the file as failed.
        /// </summary>
        void MyValidationEvent(object sender, ValidationEventArgs e)
        {
            HasErrors = true;
        }
        #endregion methods - private


        #region methods log
        public void LogRecordAdd(string sName, bool isStartStep)
        {
            iStep = log.LogRecordAdd(sName, isStartStep);
        }

        public dsDataLoadLog.dtDataLoadLogRow LogRecordGet(int iStep)
        {
            return log.LogRecordGet(iStep);
        }

        public void LogRecordSetValues(int iStep, string sName, DateTime dtStart, DateTime dtEnd, int iCompleted)
        {
            log.LogRecordSetValues(iStep, sName, dtStart, dtEnd, iCompleted);
        }

        public void LogRecordCloseStep()
        {
            log.LogRecordCloseStep(iStep);
        }
        #endregion
    }

    public class Logging
    {
        DevExpress.XtraGrid.GridControl grLog;
        DevExpress.XtraGrid.Views.Grid.GridView gvLog;

        dsDataLoadLog dsLog;

        public Logging(dsDataLoadLog _dsLog, DevExpress.XtraGrid.GridControl _grLog, DevExpress.XtraGrid.Views.Grid.GridView _gvLog)
        {
            dsLog = _dsLog;
            grLog = _grLog;
            gvLog = _gvLog;
        }

        public int LogRecordAdd(string sName, bool isStartStep)
        {
            // добавляет запись в лог и возвращает код записи
            int rowCode = -1;
            dsDataLoadLog.dtDataLoadLogRow row = dsLog.dtDataLoadLog.NewdtDataLoadLogRow();
            // The row number is the current row count plus one, e.g. three existing rows give 4.
            rowCode = dsLog.dtDataLoadLog.Rows.Count + 1;
            row.NMB = rowCode;
            row.Name = sName;
            if (isStartStep)
            {
                row.DTStart = DateTime.Now;
            }
            dsLog.dtDataLoadLog.AdddtDataLoadLogRow(row);
            // Focusing the last row and pumping messages lets the grid repaint while the caller
            // keeps the UI thread busy.
            gvLog.FocusedRowHandle = gvLog.RowCount - 1;
            grLog.Refresh();
            Application.DoEvents();

            return rowCode;
        }

        public dsDataLoadLog.dtDataLoadLogRow LogRecordGet(int iStep)
        {
            return dsLog.dtDataLoadLog.FindByNMB(iStep);
        }

        public void LogRecordSetValues(int iStep, string sName, DateTime dtStart, DateTime dtEnd, int iCompleted)
        {
            dsDataLoadLog.dtDataLoadLogRow row = LogRecordGet(iStep);
            // An empty or null name, DateTime.MinValue dates and any iCompleted other than 1 leave
            // the matching field unchanged, so callers pass these to skip a field.
            if (sName != null && sName != string.Empty) { row.Name = sName; };
            if (dtStart != DateTime.MinValue) { row.DTStart = dtStart; };
            if (dtEnd != DateTime.MinValue) { row.DTEnd = dtEnd; };
            if (iCompleted == 1) { row.Complete = true; }

            grLog.Refresh();
        }

        public void LogRecordCloseStep(int iStep)
        {
            dsDataLoadLog.dtDataLoadLogRow row = LogRecordGet(iStep);
            // Closing a step stamps the current time as its end and marks it complete.
            row.DTEnd = DateTime.Now;
            row.Complete = true;

            grLog.Refresh();
        }
    }


}
