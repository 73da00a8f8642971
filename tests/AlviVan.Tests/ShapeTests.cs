using AlviVan;

namespace AlviVan.Tests
{
    public class ShapeTests
    {
        [Fact]
        public void RectangleGetXldGivesItsContour()
        {
            var rectangle = new HRectangle2(100, 50, 0, 40, 20);

            var xld = rectangle.GetXld();

            Assert.Equal(new[] { 40.0, 60.0 }, xld.Rows[0].Distinct().OrderBy(r => r));
            Assert.Equal(new[] { 80.0, 120.0 }, xld.Columns[0].Distinct().OrderBy(c => c));
        }
    }
}
