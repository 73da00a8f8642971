using Newtonsoft.Json;

namespace AlviVan.Example
{
    /// <summary>
    /// Shows the image file named on the command line in a UserPictureBox, above a UserItem tile
    /// whose menu items print the tile's Name and Text, and prints one ROI shape as JSON.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            Console.WriteLine(JsonConvert.SerializeObject(new HRectangle2(100, 50, 0, 40, 20)));

            var form = new Form { Text = "AlviVan", ClientSize = new Size(640, 590) };
            var view = new Panel { Bounds = new Rectangle(0, 0, 640, 480) };
            var pictureBox = new UserPictureBox(view);
            view.Controls.Add(pictureBox);
            pictureBox.Image = new Bitmap(args[0]);

            var item = new UserItem(new[] { "Start", "Stop", "Reset" })
            {
                Name = "Camera 1",
                Text = "Ready",
                Location = new Point(0, 485)
            };
            item.state = State.Pass;
            item.MenuItem1ClickedEvent += (name, text) => Console.WriteLine($"Start: {name}, {text}");
            item.MenuItem2ClickedEvent += (name, text) => Console.WriteLine($"Stop: {name}, {text}");
            item.MenuItem3ClickedEvent += (name, text) => Console.WriteLine($"Reset: {name}, {text}");

            form.Controls.Add(view);
            form.Controls.Add(item);
            Application.Run(form);
        }
    }
}
