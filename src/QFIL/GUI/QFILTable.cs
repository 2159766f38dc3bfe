/*
 * A text grid whose columns come from one "name;share" string, with helpers to clear the rows or
 * the rows and columns, append a row of strings and select a row.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

namespace QFIL.GUI
{
    public class QFILTable : DataGridView
    {
        public QFILTable()
        {
            // No empty new-row line, so RowCount - 1 is the last row added.
            this.AllowUserToAddRows = false;
            this.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        }

        public bool ShowInnerButton { get; set; }

        /// <summary>
        /// Takes "name;share;name;share;...", each share being the column's part of the width.
        /// </summary>
        public void SetColumns(string columns)
        {
            string[] parts = columns.Split(';');
            // Parts are read in pairs, and a trailing name without a share is dropped, so
            // "Lun;1;Name;3;X" gives two columns at 1:3 width.
            for (int i = 0; i + 1 < parts.Length; i += 2)
            {
                DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn();
                col.Name = parts[i];
                col.HeaderText = parts[i];
                // The invariant culture parses "1.5" the same on every locale; a bad number throws
                // after the earlier columns were already added.
                col.FillWeight = float.Parse(parts[i + 1], CultureInfo.InvariantCulture);
                this.Columns.Add(col);
            }
        }

        public void ClearTable()
        {
            this.Rows.Clear();
            this.Columns.Clear();
        }

        public void ClearData()
        {
            this.Rows.Clear();
        }

        public void AddRow(List<string> row)
        {
            this.Rows.Add(row.ToArray());
        }

        public void SelectRow(int index)
        {
            this.Rows[index].Selected = true;
        }
    }
}
