// Stand-in for the host application's send-to tool (a panel's report exported to a file): it writes the texts,
// each table (its name, the column captions, then the rows, tab separated) and a line for each graph handed to it.
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using AxGSGRAPH32Lib;
using Dralaren.GarmeNex.MSInterfaces;

namespace HostStandIn
{
    public class HostSendToTool : IMSSendToTool
    {
        private readonly StringBuilder report = new StringBuilder();

        public void Add(string text, FontTextStyle style, TextAlignment alignment, int size)
        {
            report.Append(text);
        }

        public void Add(DataView view)
        {
            report.AppendLine(view.Table.TableName);
            report.AppendLine(string.Join("\t", view.Table.Columns.Cast<DataColumn>().Select(column => column.Caption)));
            foreach (DataRowView row in view)
                report.AppendLine(string.Join("\t", row.Row.ItemArray));
        }

        public void Add(object graph)
        {
            AxGsgraph32 control = graph as AxGsgraph32;
            report.AppendLine("[graph: " + (control != null ? control.NumberOfCurves : 0) + " curves]");
        }

        public bool SendTo(string filename, SurfaceType surface)
        {
            File.WriteAllText(filename, report.ToString());
            return true;
        }
    }
}
