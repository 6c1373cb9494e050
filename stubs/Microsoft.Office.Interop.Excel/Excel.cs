// Stand-in for Office's Excel interop (not served here, and there is no COM on this machine),
// with the members the journal export calls. It holds the cells it is given; nothing is shown.
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    [ProgId("Excel.Application")]
    public class Application
    {
        public bool Visible { get; set; }
        public Workbooks Workbooks { get; } = new Workbooks();
        public Range Cells { get; } = new Range();
        public Range Columns { get; } = new Range();
    }

    public class Workbooks
    {
        public List<Workbook> Items { get; } = new List<Workbook>();

        public Workbook Add(object template)
        {
            var workbook = new Workbook();
            Items.Add(workbook);
            return workbook;
        }
    }

    public class Workbook
    {
    }

    public class Range
    {
        private readonly Dictionary<(int, int), object> cells = new Dictionary<(int, int), object>();

        public object this[int row, int column]
        {
            get => cells.TryGetValue((row, column), out object value) ? value : null;
            set => cells[(row, column)] = value;
        }

        public void AutoFit()
        {
        }
    }
}
