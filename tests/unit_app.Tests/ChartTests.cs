/*
 * xUnit tests that render a MyChart.Chart to a bitmap and count pixels of an exact colour in its
 * left half. They check that Updata draws lines in red and blue, and that calls made from another
 * thread show up only after the chart's thread processes its messages.
 */
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using MyChart;
using Xunit;

namespace unit_app.Tests
{
    public class ChartTests
    {
        /// <summary>
        /// 图区（图例左边）里某颜色的点数
        /// </summary>
        private static int CountInPlot(Chart chart, Color color)
        {
            using (Bitmap bitmap = new Bitmap(chart.Width, chart.Height))
            {
                chart.DrawToBitmap(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
                int count = 0;
                for (int x = 0; x < bitmap.Width / 2; x++)
                {
                    for (int y = 0; y < bitmap.Height; y++)
                    {
                        // Only exact ARGB matches count, so pixels that antialiasing blends with
                        // the background are not counted.
                        if (bitmap.GetPixel(x, y).ToArgb() == color.ToArgb())
                        {
                            count++;
                        }
                    }
                }
                return count;
            }
        }

        [Fact]
        public void Updata_DrawsEachLineInItsColour()
        {
            using (Chart chart = new Chart(new[] { "a", "b" }))
            {
                // Two series get three points each, and both red and blue must then cover more
                // than 50 pixels, which takes more than a few stray pixels.
                chart.Updata(new float[] { 1, 5 });
                chart.Updata(new float[] { 2, 3 });
                chart.Updata(new float[] { 4, 1 });
                Assert.True(CountInPlot(chart, Color.Red) > 50);
                Assert.True(CountInPlot(chart, Color.Blue) > 50);
            }
        }

        [Fact]
        public void Updata_FromAnotherThread_RunsOnTheChartsThread()
        {
            using (Chart chart = new Chart(new[] { "a" }))
            {
                Thread other = new Thread(() =>
                {
                    chart.Updata(new float[] { 1 });
                    chart.Updata(new float[] { 2 });
                });
                other.Start();
                // If Updata waited for the chart's thread, the other thread would block here,
                // because this thread pumps no messages while joining, and the five-second join
                // would fail.
                Assert.True(other.Join(5000));
                // No red yet, because the points were queued for the chart's thread instead of
                // being drawn by the calling thread.
                Assert.Equal(0, CountInPlot(chart, Color.Red));
                // DoEvents runs the queued calls on this thread, and only after that does the line
                // appear.
                Application.DoEvents();
                Assert.True(CountInPlot(chart, Color.Red) > 50);
            }
        }
    }
}
