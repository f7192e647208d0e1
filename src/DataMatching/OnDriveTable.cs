using System.Data;

namespace gardelio.Data
{
    public static class ApplicationSettings
    {
        public static string TempPath;

        public static void Load() => TempPath = Path.GetTempPath();
    }

    public class OnDriveTable : DataTable
    {
        public bool ToDeleteFilesAfterClosing;
        private string fileName;

        /// <summary>
        /// The folder is created at construction, and the table is later written to name.xml inside
        /// it.
        /// </summary>
        public OnDriveTable(string folder, string name) : base(name) => fileName = Path.Combine(Directory.CreateDirectory(folder).FullName, name + ".xml");

        public int RecordCount => Rows.Count;

        public void AddField(string name, Type type, bool allowNull) => Columns.Add(name, type).AllowDBNull = allowNull;

        public void SetData(object value, int record, int field)
        {
            while (Rows.Count <= record)
            {
                Rows.Add();
            }
            Rows[record][field] = value;
        }

        /// <summary>
        /// The table is saved as XML on dispose unless ToDeleteFilesAfterClosing is set. An
        /// existing file is overwritten.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!ToDeleteFilesAfterClosing)
            {
                WriteXml(fileName);
            }
            base.Dispose(disposing);
        }
    }
}
