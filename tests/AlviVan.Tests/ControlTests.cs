/*
 * Tests UserPictureBox by calling its protected mouse handlers directly, then rendering it with
 * DrawToBitmap and sampling pixel colours, so no window needs to be shown. Every view test uses
 * the same 200 x 200 red/blue image, so the column-75 colour edge shows where zoom and pan have
 * moved the image. Later tests check that UserItem paints one light colour per State and two dark
 * text bands, and that its context menu items raise the numbered events with the tile's Name and
 * Text.
 */
using System.Collections.Generic;
using System.Reflection;

namespace AlviVan.Tests
{
    public class ControlTests
    {
        /// <summary>
        /// Raises the mouse input that a user gives the view.
        /// </summary>
        private class TestPictureBox : UserPictureBox
        {
            public TestPictureBox(Control parent) : base(parent)
            {
            }

            /// <summary>
            /// Each notch raises one wheel event with the same delta, so the zoom moves one step
            /// per notch, and a large count pushes it against its limit.
            /// </summary>
            public void Wheel(int x, int y, int delta, int notches = 1)
            {
                for (var i = 0; i < notches; i++)
                {
                    OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, x, y, delta));
                }
            }

            /// <summary>
            /// One move between down and up makes the drag a single pan step of (toX - fromX, toY -
            /// fromY). For the (10, 10) to (40, 20) drags used below, that shift is (30, 10).
            /// </summary>
            public void Drag(MouseButtons button, int fromX, int fromY, int toX, int toY)
            {
                OnMouseDown(new MouseEventArgs(button, 1, fromX, fromY, 0));
                OnMouseMove(new MouseEventArgs(button, 0, toX, toY, 0));
                OnMouseUp(new MouseEventArgs(button, 1, toX, toY, 0));
            }

            /// <summary>
            /// The new modifier hides Control's DoubleClick event with this helper, which raises a
            /// left double click with a click count of 2.
            /// </summary>
            public new void DoubleClick(int x, int y)
            {
                OnMouseDoubleClick(new MouseEventArgs(MouseButtons.Left, 2, x, y, 0));
            }
        }

        private static TestPictureBox NewView()
        {
            var form = new Form { ClientSize = new Size(200, 200) };
            var view = new TestPictureBox(form);
            form.Controls.Add(view);
            return view;
        }

        /// <summary>
        /// A 200 x 200 image, red left of column 75 and blue from it on.
        /// </summary>
        private static Bitmap NewImage()
        {
            var image = new Bitmap(200, 200);
            using (var g = Graphics.FromImage(image))
            {
                g.FillRectangle(Brushes.Red, 0, 0, 75, 200);
                g.FillRectangle(Brushes.Blue, 75, 0, 125, 200);
            }
            return image;
        }

        /// <summary>
        /// DrawToBitmap runs the control's own painting into a bitmap of the control's size, so
        /// pixels can be read even though the form is never shown.
        /// </summary>
        private static Bitmap Paint(Control control)
        {
            var bitmap = new Bitmap(control.Width, control.Height);
            control.DrawToBitmap(bitmap, new Rectangle(Point.Empty, control.Size));
            return bitmap;
        }

        [Fact]
        public void ViewShowsImageAtCurrentZoomAndOffset()
        {
            var view = NewView();
            // Zooming before any image is set checks that the zoom survives the assignment: the
            // edge lands at x 100, exactly as in the wheel test that sets the image first.
            view.Wheel(50, 50, 120, 20);
            var image = NewImage();

            view.Image = image;
            Assert.Same(image, view.Image);
            var painted = Paint(view);
            Assert.Equal(Color.Red.ToArgb(), painted.GetPixel(95, 50).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), painted.GetPixel(105, 50).ToArgb());

            // Once the image is cleared, the same pixel shows only the background colour.
            view.Image = null;
            Assert.Null(view.Image);
            Assert.Equal(view.BackColor.ToArgb(), Paint(view).GetPixel(95, 50).ToArgb());
        }

        [Fact]
        public void WheelZoomsInStepsAboutTheCursorWithinLimits()
        {
            var view = NewView();
            view.Image = NewImage();
            // Twenty notches up take the zoom to 2 about x 50, so column 75 moves to 100.
            view.Wheel(50, 50, 120, 20);
            var painted = Paint(view);
            Assert.Equal(Color.Red.ToArgb(), painted.GetPixel(95, 50).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), painted.GetPixel(105, 50).ToArgb());

            // Down to 0.05 and no further: the image shrinks to 10 px about (0, 0).
            view = NewView();
            view.Image = NewImage();
            // Forty notches are more than the floor needs. At the 0.05 limit the 200 px image
            // covers just 10 px, so (1, 1) is red and (15, 15) is background.
            view.Wheel(0, 0, -120, 40);
            painted = Paint(view);
            Assert.Equal(Color.Red.ToArgb(), painted.GetPixel(1, 1).ToArgb());
            Assert.Equal(view.BackColor.ToArgb(), painted.GetPixel(15, 15).ToArgb());

            // Up to 50 and no further: about x 74 the red-blue edge stops at 124, not at 74 + 101,
            // so x 160 is mostly blue.
            view = NewView();
            view.Image = NewImage();
            // Once the zoom is capped at 50, x 160 maps back to image column 74 + 86 / 50 ≈ 75.7,
            // inside blue column 75. At zoom 101 it would map to about 74.85, which is red.
            // Comparing the channels, rather than an exact colour, tolerates blending with the red
            // neighbour.
            view.Wheel(74, 0, 120, 2000);
            var edge = Paint(view).GetPixel(160, 0);
            Assert.True(edge.B > edge.R);
        }

        [Fact]
        public void LeftDragPansOnce()
        {
            var view = NewView();
            view.Image = NewImage();
            // At zoom 2 about (0, 0) the red-blue edge stands at x 150.
            view.Wheel(0, 0, 120, 20);
            var events = new List<string>();
            view.StartTranslate += (sender, e) => events.Add("start");
            view.StopTranslate += (sender, e) => events.Add("stop");

            // A right drag raises no pan events and moves nothing: (80, 5) still shows image point
            // (40, 2.5), which is red.
            view.Drag(MouseButtons.Right, 10, 10, 40, 20);
            Assert.Empty(events);
            Assert.Equal(Color.Red.ToArgb(), Paint(view).GetPixel(80, 5).ToArgb());

            // A left drag raises start and then stop exactly once. The (30, 10) shift moves the x
            // 150 edge to 180, so 175 is red and 185 is blue.
            view.Drag(MouseButtons.Left, 10, 10, 40, 20);
            Assert.Equal(new[] { "start", "stop" }, events);
            var painted = Paint(view);
            Assert.Equal(Color.Red.ToArgb(), painted.GetPixel(175, 50).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), painted.GetPixel(185, 50).ToArgb());
            // The image's top edge now sits at y 10, so row 5 shows background.
            Assert.Equal(view.BackColor.ToArgb(), painted.GetPixel(80, 5).ToArgb());
        }

        [Fact]
        public void DoubleClickReloadsAndKeepsTheView()
        {
            var view = NewView();
            var image = NewImage();
            view.Image = image;
            // This pans by (30, 10) at zoom 1, putting the edge at 75 + 30 = 105.
            view.Drag(MouseButtons.Left, 10, 10, 40, 20);

            // The double click replaces Image with a different Bitmap. Red at 100 and blue at 110
            // show that the edge is still at 105, so the pan survives the new image.
            view.DoubleClick(50, 50);
            Assert.NotNull(view.Image);
            Assert.NotSame(image, view.Image);
            var painted = Paint(view);
            Assert.Equal(Color.Red.ToArgb(), painted.GetPixel(100, 50).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), painted.GetPixel(110, 50).ToArgb());
        }

        [Fact]
        public void TilePaintsLightNameAndText()
        {
            var item = new UserItem { Name = "Camera 1", Text = "Ready" };
            var lights = new Dictionary<State, Color>
            {
                { State.None, Color.Black },
                { State.Pass, Color.DarkGreen },
                { State.Error, Color.MediumVioletRed },
                { State.Warn, Color.Yellow }
            };
            foreach (var light in lights)
            {
                item.state = light.Key;
                // Pixel (17, 17) samples the light, which must take each state's colour as the
                // state is set.
                Assert.Equal(light.Value.ToArgb(), Paint(item).GetPixel(17, 17).ToArgb());
            }

            var painted = Paint(item);
            Assert.Equal(Color.AliceBlue.ToArgb(), painted.GetPixel(300, 30).ToArgb());
            Assert.Equal(Color.AliceBlue.ToArgb(), painted.GetPixel(300, 90).ToArgb());
            // The background at (300, 30) and (300, 90) is AliceBlue, but (5, 5) must paint
            // something else.
            Assert.NotEqual(Color.AliceBlue.ToArgb(), painted.GetPixel(5, 5).ToArgb());
            // This looks for a dark pixel (brightness below 0.3) in columns 35 to 134, within rows
            // top to bottom - 1. Both bands, rows 0-39 and 40-99, must contain one, which is taken
            // as the two lines of writing.
            Func<int, int, bool> written = (top, bottom) => Enumerable.Range(35, 100)
                .Any(x => Enumerable.Range(top, bottom - top).Any(y => painted.GetPixel(x, y).GetBrightness() < 0.3));
            Assert.True(written(0, 40));
            Assert.True(written(40, 100));
        }

        [Fact]
        public void MenuItemsRaiseTheirNumberedEvents()
        {
            // Seven texts become seven items in order, but only six events exist to subscribe. The
            // expected list shows the seventh item raising none of them.
            var texts = new[] { "a", "b", "c", "d", "e", "f", "g" };
            var item = new UserItem(texts) { Name = "Camera 1", Text = "Ready" };
            var strip = item.ContextMenuStrip;
            Assert.Equal(texts, strip.Items.Cast<ToolStripItem>().Select(i => i.Text));

            var raised = new List<string>();
            item.MenuItem1ClickedEvent += (name, text) => raised.Add($"1 {name} {text}");
            item.MenuItem2ClickedEvent += (name, text) => raised.Add($"2 {name} {text}");
            item.MenuItem3ClickedEvent += (name, text) => raised.Add($"3 {name} {text}");
            item.MenuItem4ClickedEvent += (name, text) => raised.Add($"4 {name} {text}");
            item.MenuItem5ClickedEvent += (name, text) => raised.Add($"5 {name} {text}");
            item.MenuItem6ClickedEvent += (name, text) => raised.Add($"6 {name} {text}");
            // Mono's PerformClick does not raise ItemClicked, so raise it as a click does.
            var onItemClicked = typeof(ToolStrip).GetMethod("OnItemClicked", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (ToolStripItem menuItem in strip.Items)
            {
                onItemClicked.Invoke(strip, new object[] { new ToolStripItemClickedEventArgs(menuItem) });
            }
            Assert.Equal(Enumerable.Range(1, 6).Select(i => $"{i} Camera 1 Ready"), raised);

            // An empty text array gives a menu with no items.
            Assert.Empty(new UserItem(new string[0]).ContextMenuStrip.Items);
        }
    }
}
