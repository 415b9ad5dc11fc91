/*
 * Crops an image file to a box drawn on a scaled preview and saves the result. Before CutImage is
 * called, the caller sets ImgPath, CutImagePath, the preview size and AspectRatio. The box edges
 * arrive in preview units and are mapped to source pixels by the preview-to-source scale on each
 * axis. MinCutWidth and MinCutHeight give the smallest box the preview should allow.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using _3DMeetingBar.UI.Common;

namespace _3DMeetingBar.UI.Windows.ViewModels.Common
{
    /// <summary>
    /// 图片裁剪窗口视图模型
    /// </summary>
    internal class ImageWindowVm : ViewModelBase
    {
        /// <summary>
        /// 裁剪框最短边(显示单位)
        /// </summary>
        private const double MinCutSide = 20;

        public string ImgPath { get; set; }

        public string CutImagePath { get; set; }

        public int WidthRatio { get; set; }

        public int HeightRatio { get; set; }

        /// <summary>
        /// 宽高比, 小于 0 为自由裁剪
        /// </summary>
        public double AspectRatio { get; set; }

        public int ViewImgWidth { get; set; }

        public int ViewImgHeight { get; set; }

        /// <summary>
        /// 裁剪框最小宽度(显示单位), 固定比例时按比例
        /// </summary>
        public double MinCutWidth
        {
            // With AspectRatio 2 the minimum is 40 wide and 20 high. With 0.5 it is 20 wide and 40
            // high. For a ratio of 0 or below it is 20 by 20, so the shorter side never drops
            // below MinCutSide.
            get { return AspectRatio > 1 ? MinCutSide * AspectRatio : MinCutSide; }
        }

        /// <summary>
        /// 裁剪框最小高度(显示单位), 固定比例时按比例
        /// </summary>
        public double MinCutHeight
        {
            get { return AspectRatio > 0 ? MinCutWidth / AspectRatio : MinCutSide; }
        }

        /// <summary>
        /// 按显示单位的边界裁剪 ImgPath, 保存到 CutImagePath(格式随原图扩展名)
        /// </summary>
        public void CutImage(double left, double right, double top, double bottom)
        {
            using (var source = Image.FromFile(ImgPath))
            {
                // For example, a 2000×1000 image shown at 500×250 gives a scale of 4 on each axis,
                // so a box from left 10 to right 110 becomes x 40 and width 400 pixels.
                double scaleX = source.Width / (double)ViewImgWidth;
                double scaleY = source.Height / (double)ViewImgHeight;

                // Negative edges clamp to 0, and the width and height are limited to what remains
                // of the source from x and y.
                int x = Math.Max(0, (int)Math.Round(left * scaleX));
                int y = Math.Max(0, (int)Math.Round(top * scaleY));
                int width = Math.Min(source.Width - x, (int)Math.Round((right - left) * scaleX));
                int height = Math.Min(source.Height - y, (int)Math.Round((bottom - top) * scaleY));
                // With a fixed ratio the height is recomputed from the width. For example, width
                // 400 at ratio 4/3 gives height 300. If only 250 rows remain below y, the height
                // becomes 250 and the width 333.
                if (AspectRatio > 0)
                {
                    // 保持比例: 以宽度为准, 超出原图时以高度为准
                    height = (int)Math.Round(width / AspectRatio);
                    if (height > source.Height - y)
                    {
                        height = source.Height - y;
                        width = (int)Math.Round(height * AspectRatio);
                    }
                }
                // Width and height are kept to at least 1, since a Bitmap cannot be created with a
                // zero size.
                width = Math.Max(1, width);
                height = Math.Max(1, height);

                using (var cut = new Bitmap(width, height))
                {
                    using (var graphics = Graphics.FromImage(cut))
                    {
                        graphics.DrawImage(source, new Rectangle(0, 0, width, height), new Rectangle(x, y, width, height), GraphicsUnit.Pixel);
                    }
                    // The format follows the source file's extension, not CutImagePath's, so a
                    // .gif source is saved as PNG data.
                    cut.Save(CutImagePath, GetFormat(Path.GetExtension(ImgPath)));
                }
            }
        }

        private static ImageFormat GetFormat(string extension)
        {
            // The extension is lower-cased before matching, so .JPG counts as JPEG. A null or
            // unknown extension falls to PNG.
            switch ((extension ?? "").ToLower())
            {
                case ".jpg":
                case ".jpeg":
                    return ImageFormat.Jpeg;
                case ".bmp":
                    return ImageFormat.Bmp;
                default:
                    return ImageFormat.Png;
            }
        }
    }
}
