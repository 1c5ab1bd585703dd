// Stand-in for the host framework's Dralaren.GarmeNex.MSPrintReport assembly (report printing from a
// template): it prints the data source's title and the names of the objects handed to it.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;

namespace Dralaren.GarmeNex.MSPrintReport
{
    public interface IMSPrintDataSource
    {
        void AddDataObject(string name, object data);
    }

    public class PEPrintDataSource : IMSPrintDataSource
    {
        internal readonly string Title;
        internal readonly Dictionary<string, object> DataObjects = new Dictionary<string, object>();

        public PEPrintDataSource(string title)
        {
            Title = title;
        }

        public void AddDataObject(string name, object data)
        {
            DataObjects[name] = data;
        }
    }

    public class PEPrintingServiceProvider
    {
        private readonly string template;
        private readonly PEPrintDataSource dataSource;

        public PEPrintingServiceProvider(string template, IMSPrintDataSource dataSource)
        {
            this.template = template;
            this.dataSource = dataSource as PEPrintDataSource;
        }

        public bool IsValid
        {
            get { return dataSource != null && File.Exists(template); }
        }

        // The page: the data source's title and the names of the objects handed over. The preview draws it
        // on a picture in a dialog of its own (Mono's print preview needs an installed printer).
        public void Print(bool preview)
        {
            string text = dataSource.Title + "\n\n" + string.Join("\n", dataSource.DataObjects.Keys);
            if (preview)
            {
                using (Bitmap page = new Bitmap(425, 550))
                using (Form dialog = new Form { Text = "Print preview - " + dataSource.Title, ClientSize = new Size(page.Width, page.Height + 30) })
                {
                    using (Graphics graphics = Graphics.FromImage(page))
                    {
                        graphics.Clear(Color.White);
                        graphics.DrawString(text, SystemFonts.DefaultFont, Brushes.Black, new RectangleF(40, 40, 345, 470));
                    }
                    dialog.Controls.Add(new PictureBox { Dock = DockStyle.Fill, Image = page });
                    dialog.CancelButton = new Button { Text = "Close", Dock = DockStyle.Bottom, Height = 30 };
                    dialog.Controls.Add((Button)dialog.CancelButton);
                    dialog.ShowDialog();
                }
            }
            else
            {
                using (PrintDocument document = new PrintDocument())
                {
                    document.PrintPage += (sender, e) => e.Graphics.DrawString(text, SystemFonts.DefaultFont, Brushes.Black, e.MarginBounds);
                    document.Print();
                }
            }
        }
    }
}
