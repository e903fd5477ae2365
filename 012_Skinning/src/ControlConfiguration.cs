/*
 * Builds in code a DataSet holding a single SkinControl table with five string columns and five
 * Rect columns. Its rows come back as SkinControlRow, so callers read each column through a typed
 * property.
 */
using System;
using System.Data;

namespace Skinning
{
    /// <summary>
    /// Typed DataSet of the skin configuration (the Skin resource "Skinning"): one SkinControl row
    /// per control with its four image names, their four locations and the inner pattern.
    /// </summary>
    internal class ControlConfiguration : DataSet
    {
        /// <summary>
        /// The table is created once in the constructor and added to Tables, so SkinControl and
        /// Tables["SkinControl"] return the same object.
        /// </summary>
        private readonly SkinControlDataTable _skinControl;

        public ControlConfiguration()
        {
            DataSetName = "ControlConfiguration";
            // XML read into the DataSet is matched against DataSetName and Namespace, so both must
            // agree with the configuration data.
            Namespace = "http://tempuri.org/ControlConfiguration.xsd";
            _skinControl = new SkinControlDataTable();
            Tables.Add(_skinControl);
        }

        public SkinControlDataTable SkinControl
        {
            get { return _skinControl; }
        }

        internal class SkinControlDataTable : DataTable
        {
            public SkinControlDataTable()
                : base("SkinControl")
            {
                // These column names are the keys that the row properties index by, so renaming a
                // column here needs the same change there.
                foreach (string name in new string[] { "type", "defaultImage", "disabledImage", "selectedImage", "highlitedImage" })
                {
                    Columns.Add(name, typeof(string));
                }
                foreach (string name in new string[] { "defaultLocation", "disabledLocation", "selectedLocation", "highlitedLocation", "innerPattern" })
                {
                    // These columns are typed Rect, so each row property casts the stored value
                    // back directly.
                    Columns.Add(name, typeof(Rect));
                }
            }

            /// <summary>
            /// Together with NewRowFromBuilder, this makes NewRow and rows loaded from XML
            /// SkinControlRow instances, so the casts to the row type succeed.
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(SkinControlRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new SkinControlRow(builder);
            }
        }

        /// <summary>
        /// A missing value throws InvalidCastException on reading.
        /// </summary>
        internal class SkinControlRow : DataRow
        {
            internal SkinControlRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public string type { get { return (string)this["type"]; } }
            public string defaultImage { get { return (string)this["defaultImage"]; } }
            public string disabledImage { get { return (string)this["disabledImage"]; } }
            public string selectedImage { get { return (string)this["selectedImage"]; } }
            public string highlitedImage { get { return (string)this["highlitedImage"]; } }
            public Rect defaultLocation { get { return (Rect)this["defaultLocation"]; } }
            public Rect disabledLocation { get { return (Rect)this["disabledLocation"]; } }
            public Rect selectedLocation { get { return (Rect)this["selectedLocation"]; } }
            public Rect highlitedLocation { get { return (Rect)this["highlitedLocation"]; } }
            public Rect innerPattern { get { return (Rect)this["innerPattern"]; } }
        }
    }
}
