// Stand-in for the DevExpress WinForms grid and editor controls (not served by any registry): only the
// members the project calls. They keep their columns, items and settings and draw nothing.
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.Data
{
    public enum UnboundColumnType { Bound, Integer, Decimal, DateTime, String, Boolean, Object }
}

namespace DevExpress.XtraGrid
{
    public class GridControl
    {
        GridView mainView;

        public object DataSource { get; set; }

        public GridView MainView
        {
            get { return mainView; }
            set { mainView = value; value.GridControl = this; }
        }

        /// <summary>
        /// Does nothing in this stub, whereas the DevExpress GridControl redraws itself and its
        /// views when refreshed.
        /// </summary>
        public void Refresh() { }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn
    {
        public string Name { get; set; }
        public string FieldName { get; set; }
        public string Caption { get; set; }
        public bool Visible { get; set; } = true;
        public int VisibleIndex { get; set; }
        public int Width { get; set; }
        public DevExpress.Data.UnboundColumnType UnboundType { get; set; }
        public RepositoryItem ColumnEdit { get; set; }
    }

    public class GridColumnCollection : IEnumerable
    {
        readonly List<GridColumn> columns = new List<GridColumn>();

        public int Count { get { return columns.Count; } }

        public GridColumn this[string fieldName]
        {
            get { return columns.FirstOrDefault(c => c.FieldName == fieldName); }
        }

        public void Add(GridColumn column) { columns.Add(column); }

        public void Clear() { columns.Clear(); }

        public IEnumerator GetEnumerator() { return columns.GetEnumerator(); }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public class GridView
    {
        public string Name { get; set; }
        public GridColumnCollection Columns { get; } = new GridColumnCollection();
        public GridOptionsView OptionsView { get; } = new GridOptionsView();
        public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
        public int FocusedRowHandle { get; set; }
        public GridControl GridControl { get; set; }

        /// <summary>The number of rows of the data bound to the view's grid.</summary>
        public int RowCount
        {
            get
            {
                // Counts only the raw rows of a DataTable or IList source and gives 0 for any
                // other source; the DevExpress view counts the rows it shows, after filtering and
                // grouping.
                object data = GridControl == null ? null : GridControl.DataSource;
                return data is DataTable ? ((DataTable)data).Rows.Count : data is IList ? ((IList)data).Count : 0;
            }
        }
    }

    public class GridOptionsView
    {
        public bool ShowColumnHeaders { get; set; } = true;
        public bool ShowGroupPanel { get; set; } = true;
    }

    public class GridOptionsBehavior
    {
        public bool Editable { get; set; } = true;
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum PictureSizeMode { Clip, Stretch, Zoom, StretchHorizontal, StretchVertical, Squeeze }

    public class ImageComboBoxItem
    {
        public ImageComboBoxItem() { }

        public ImageComboBoxItem(string description, object value)
        {
            Description = description;
            Value = value;
        }

        public string Description { get; set; }
        public object Value { get; set; }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem { }

    public class RepositoryItemCheckEdit : RepositoryItem { }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        public int MaxLength { get; set; }
    }

    public class RepositoryItemMemoEdit : RepositoryItemTextEdit { }

    public class RepositoryItemDateEdit : RepositoryItemTextEdit { }

    public class RepositoryItemSpinEdit : RepositoryItemTextEdit
    {
        public decimal MinValue { get; set; }
        public decimal MaxValue { get; set; }
        public bool IsFloatValue { get; set; } = true;
        public decimal Increment { get; set; } = 1;
    }

    public class RepositoryItemPictureEdit : RepositoryItem
    {
        public DevExpress.XtraEditors.Controls.PictureSizeMode SizeMode { get; set; }
    }

    public class RepositoryItemImageComboBox : RepositoryItemTextEdit
    {
        public List<DevExpress.XtraEditors.Controls.ImageComboBoxItem> Items { get; } =
            new List<DevExpress.XtraEditors.Controls.ImageComboBoxItem>();
    }

    public class RepositoryItemGridLookUpEdit : RepositoryItemTextEdit
    {
        public GridView View { get; set; } = new GridView();
        public string ValueMember { get; set; }
        public string DisplayMember { get; set; }
        public string NullText { get; set; }
        public object DataSource { get; set; }

        /// <summary>Adds to the view a column for each column of the data source.</summary>
        public void PopulateViewColumns()
        {
            // Casts the source to DataTable, so any other source throws an InvalidCastException
            // here, while DevExpress builds the columns from any source it can bind.
            foreach (DataColumn column in ((DataTable)DataSource).Columns)
                View.Columns.Add(new GridColumn { FieldName = column.ColumnName, Caption = column.Caption, VisibleIndex = View.Columns.Count });
        }
    }
}

namespace DevExpress.XtraEditors
{
    public class GridLookUpEdit
    {
        public RepositoryItemGridLookUpEdit Properties { get; } = new RepositoryItemGridLookUpEdit();
    }

    public class ImageComboBoxEdit
    {
        public RepositoryItemImageComboBox Properties { get; } = new RepositoryItemImageComboBox();
    }
}
