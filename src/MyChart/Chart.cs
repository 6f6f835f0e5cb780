using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace MyChart
{
    /// <summary>
    /// 数据图表窗口：每个名字一条线，每次 Updata 每条线加一个点
    /// </summary>
    public class Chart : Form
    {
        /// <summary>
        /// Colours are picked as index % 8, so the ninth line shares red with the first.
        /// </summary>
        private static readonly Color[] LineColors = { Color.Red, Color.Blue, Color.Green, Color.Orange, Color.Purple, Color.Brown, Color.Magenta, Color.Teal };
        private const int LegendWidth = 120;
        private readonly string[] names;
        private readonly List<float[]> rows = new List<float[]>();

        /// <summary>
        /// 生成图表，名字在图旁作图例
        /// </summary>
        /// <param name="names">线的名字</param>
        public Chart(string[] names)
        {
            this.names = names;
            Text = "Chart";
            BackColor = Color.White;
            ClientSize = new Size(800, 400);
            DoubleBuffered = true;
            //窗口句柄在创建的线程上，其它线程的调用转到该线程
            CreateHandle();
        }

        /// <summary>
        /// 每条线加一个点，x 递增
        /// </summary>
        /// <param name="values">第 i 个值属于第 i 条线</param>
        public void Updata(float[] values)
        {
            if (InvokeRequired)
            {
                // This only queues the call and returns at once. The point is added later, when
                // the thread that created the handle pumps its messages.
                BeginInvoke(new Action<float[]>(Updata), new object[] { values });
                return;
            }
            // This keeps the caller's array, not a copy, so changing it later changes the drawn
            // line.
            rows.Add(values);
            Invalidate();
        }

        /// <summary>
        /// 显示窗口
        /// </summary>
        public new void Show()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(Show));
                return;
            }
            base.Show();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            // This leaves 50 px left for axis labels and the legend area right. At 800x400 the
            // plot is 620x380, from x 50 to 670.
            Rectangle plot = new Rectangle(50, 10, ClientSize.Width - LegendWidth - 60, ClientSize.Height - 20);
            g.DrawRectangle(Pens.Black, plot);
            for (int i = 0; i < names.Length; i++)
            {
                using (Brush brush = new SolidBrush(LineColors[i % LineColors.Length]))
                {
                    g.FillRectangle(brush, plot.Right + 10, plot.Top + i * 20, 12, 12);
                }
                g.DrawString(names[i], Font, Brushes.Black, plot.Right + 26, plot.Top + i * 20);
            }
            //纵轴按已有的值缩放
            float min = float.MaxValue;
            float max = float.MinValue;
            foreach (float[] row in rows)
            {
                // Values beyond the number of names are ignored. A shorter row just lacks points
                // for the later lines.
                for (int i = 0; i < row.Length && i < names.Length; i++)
                {
                    min = Math.Min(min, row[i]);
                    max = Math.Max(max, row[i]);
                }
            }
            // With no values yet, min stays above max, so only the frame and legend are drawn.
            if (min > max)
            {
                return;
            }
            // This widens an all-equal range so the divide below is never by zero. All values 3
            // give an axis from 2 to 4.
            if (min == max)
            {
                min -= 1;
                max += 1;
            }
            g.DrawString(max.ToString(), Font, Brushes.Black, 0, plot.Top);
            g.DrawString(min.ToString(), Font, Brushes.Black, 0, plot.Bottom - Font.Height);
            // With 3 rows on a 620 px plot, dx is 310. With a single row every point sits on the
            // left edge.
            float dx = rows.Count > 1 ? (float)plot.Width / (rows.Count - 1) : 0;
            for (int i = 0; i < names.Length; i++)
            {
                List<PointF> points = new List<PointF>();
                for (int x = 0; x < rows.Count; x++)
                {
                    if (i < rows[x].Length)
                    {
                        // min maps to the bottom edge and max to the top. With min 1, max 5 and
                        // height 380, the value 3 lands 190 px above the bottom.
                        points.Add(new PointF(plot.Left + x * dx, plot.Bottom - (rows[x][i] - min) / (max - min) * plot.Height));
                    }
                }
                using (Pen pen = new Pen(LineColors[i % LineColors.Length], 2))
                {
                    if (points.Count > 1)
                    {
                        g.DrawLines(pen, points.ToArray());
                    }
                    else if (points.Count == 1)
                    {
                        //只有一个点时画成小圆
                        g.DrawEllipse(pen, points[0].X - 2, points[0].Y - 2, 4, 4);
                    }
                }
            }
        }
    }
}
