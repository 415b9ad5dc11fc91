/*
 * Shows an image in a dialog, lets the user zoom the view and drag a crop frame over it, and
 * passes the frame's bounds to the view model on OK. The frame sits in a grid: the ColLeft column
 * width and RowTop row height give its offset, CutBorder gives its size, and BlackGrid's actual
 * size bounds every drag. Pressing a handle rectangle records which handle is held. Each later
 * mouse move turns the pointer delta into an offset or size change through an edge helper or a
 * ratio-keeping corner helper, and releasing the button clears that state. ScaleCov maps a percent
 * string to a zoom factor between 0.1 and 2 and back.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using _3DMeetingBar.UI.Windows.ViewModels.Common;
using MessageBox = _3DMeetingBar.Styles.CustomControl.MessageBox.MessageBox;

namespace _3DMeetingBar.UI.Windows.Views.Common
{
    /// <summary>
    /// ImageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ImageWindow : Window
    {
        /// <summary>
        /// Names the drag handles, plus None for no drag. Cut_MouseLeftButtonDown parses a handle
        /// rectangle's Tag string with Enum.Parse, so these member names must match those Tag
        /// strings exactly or the press throws.
        /// </summary>
        private enum MouseMoveItems
        {
            LeftTop,
            Top,
            RightTop,
            Left,
            Center,
            Right,
            LeftBottom,
            Bottom,
            RightBottom,
            None
        }

        #region 视图模型

        /// <summary>
        /// View model that is also the DataContext. It carries the image paths, ratio settings,
        /// display size and minimum frame size that the handlers read, and it performs the final
        /// cut.
        /// </summary>
        internal ImageWindowVm Vm { get; set; }

        #endregion 视图模型

        #region Private Member
        /// <summary>
        /// 鼠标移动的Item
        /// </summary>
        private MouseMoveItems m_MoveState;
        /// <summary>
        /// 记录鼠标最后的位置
        /// </summary>
        private System.Windows.Point? m_LastPos = null;
        #endregion Private Member
        #region 构造函数

        /// <summary>
        /// A widthRatio of -1, the default, selects free cropping; any other pair fixes the frame's
        /// shape. cutImgPath is only stored on the view model for its cut step.
        /// </summary>
        public ImageWindow(string imgPath, int widthRatio = -1, int heightRatio = -1, string cutImgPath = null)
        {
            InitializeComponent();

            Vm = new ImageWindowVm();
            DataContext = Vm;

            Vm.ImgPath = imgPath;
            Vm.WidthRatio = widthRatio;
            Vm.HeightRatio = heightRatio;
            // Example: 16 and 9 give 16 / 9.0 ≈ 1.78, so width is 1.78 times height. A width of -1
            // skips the division.
            Vm.AspectRatio = (widthRatio == -1) ? -1 : (widthRatio * 1.0 / heightRatio);
            // Only 0 and 0 make the division NaN, and that case falls back to free cropping.
            if (double.IsNaN(Vm.AspectRatio))
            {
                Vm.WidthRatio = -1;
                Vm.HeightRatio = -1;
                Vm.AspectRatio = -1;
            }

            Vm.CutImagePath = cutImgPath;

            m_MoveState = MouseMoveItems.None;

            // Removing the handler before adding it keeps it attached only once.
            Loaded -= ImageWindow_Loaded;
            Loaded += ImageWindow_Loaded;
        }

        /// <summary>
        /// Runs once the window has loaded, so the named controls exist. It decides the display
        /// size, loads the picture into MainImg and places the first crop frame. The display keeps
        /// the image's proportions with the longer side capped at 500: a 1000×600 image shows as
        /// 500×300, a 400×800 image as 250×500, and anything up to 500 on both sides shows at
        /// natural size.
        /// </summary>
        private void ImageWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // System.Drawing reads the pixel size here and, for large images, produces the
            // displayed copy. It holds the file until it is disposed at each exit below.
            var bmp = System.Drawing.Image.FromFile(Vm.ImgPath);
            if (bmp.Width >= bmp.Height)
            {
                if (bmp.Width > 500)
                {
                    Vm.ViewImgWidth = 500;
                    // An integer product, then floating division, then truncation: 500*600/1000.0
                    // = 300.
                    Vm.ViewImgHeight = (int)(500 * bmp.Height / (bmp.Width * 1.0));

                    // Redraws at the full pixel size, so only the displayed element sizes shrink
                    // to the 500 cap, not the pixels.
                    var imageCopy = ChangeImgSize(bmp, bmp.Width, bmp.Height);
                    var imageSource = ConvertDrawingToControl(imageCopy);
                    // The copy is no longer needed once its bytes are loaded into the WPF image.
                    imageCopy.Dispose();
                    // On this path the window closes before any frame setup, after releasing the
                    // source image.
                    if (imageSource == null)
                    {
                        MessageBox.Show("不支持的图片格式。", "提示");
                        bmp.Dispose();
                        Close();
                        return;
                    }
                    MainViewbox.Width = Vm.ViewImgWidth;
                    MainViewbox.Height = Vm.ViewImgHeight;
                    MainImg.Width = Vm.ViewImgWidth;
                    MainImg.Height = Vm.ViewImgHeight;
                    MainImg.Source = imageSource;
                }
                else
                {
                    Vm.ViewImgWidth = bmp.Width;
                    Vm.ViewImgHeight = bmp.Height;
                    MainViewbox.Width = bmp.Width;
                    MainViewbox.Height = bmp.Height;
                    MainImg.Width = bmp.Width;
                    MainImg.Height = bmp.Height;
                    // Small images are read by WPF straight from the file rather than through a
                    // copy.
                    MainImg.Source = new BitmapImage(new Uri(Vm.ImgPath));
                }
            }
            else
            {
                if (bmp.Height > 500)
                {
                    // Example: 400×800 gives 500*400/800.0 = 250.
                    Vm.ViewImgWidth = (int)(500 * bmp.Width / (bmp.Height * 1.0));
                    Vm.ViewImgHeight = 500;

                    var imageCopy = ChangeImgSize(bmp, bmp.Width, bmp.Height);
                    var imageSource = ConvertDrawingToControl(imageCopy);
                    imageCopy.Dispose();
                    if (imageSource == null)
                    {
                        MessageBox.Show("不支持的图片格式。", "提示");
                        bmp.Dispose();
                        Close();
                        return;
                    }
                    MainViewbox.Width = Vm.ViewImgWidth;
                    MainViewbox.Height = Vm.ViewImgHeight;
                    MainImg.Width = Vm.ViewImgWidth;
                    MainImg.Height = Vm.ViewImgHeight;
                    MainImg.Source = imageSource;
                }
                else
                {
                    Vm.ViewImgWidth = bmp.Width;
                    Vm.ViewImgHeight = bmp.Height;
                    MainViewbox.Width = bmp.Width;
                    MainViewbox.Height = bmp.Height;
                    MainImg.Width = bmp.Width;
                    MainImg.Height = bmp.Height;
                    MainImg.Source = new BitmapImage(new Uri(Vm.ImgPath));
                }
            }

            // Released here so the file is not held open while the dialog stays up.
            bmp.Dispose();

            // Zoom starts at 100 percent, which ScaleCov maps to a factor of 1.
            ScaleTextBox.Text = 100.ToString();
            // A left offset of 0 puts the frame against the left edge.
            ColLeft.Width = new GridLength(0);
            // The frame starts full width at the top-left. In free mode it is half the image
            // height; with a ratio its height is width / AspectRatio, or, where that is taller
            // than the image, it is full height and as wide as the ratio allows.
            CutBorder.Width = MainImg.Width;
            if (Vm.AspectRatio < 0)
            {
                RowTop.Height = new GridLength(0);
                CutBorder.Height = Vm.ViewImgHeight / 2;
            }
            else
            {
                // Example: a 500×300 view with ratio 1 gives width 500 and height 500. That is
                // more than 300, so the frame becomes 300×300.
                CutBorder.Height = CutBorder.Width / Vm.AspectRatio;
                if (CutBorder.Height > Vm.ViewImgHeight)
                {
                    CutBorder.Height = Vm.ViewImgHeight;
                    CutBorder.Width = CutBorder.Height * Vm.AspectRatio;
                }
                RowTop.Height = new GridLength(0);
            }
        }

        #endregion 构造函数

        #region Override Method

        /// <summary>
        /// Resizes MainViewbox to the unscaled display size times the new factor: 500×300 at 1.5
        /// becomes 750×450.
        /// </summary>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Vm is assigned only after InitializeComponent, so an earlier ValueChanged finds it
            // null.
            if (Vm == null)
            {
                return;
            }

            var scale = e.NewValue;
            MainViewbox.Width = Vm.ViewImgWidth * scale;
            MainViewbox.Height = Vm.ViewImgHeight * scale;
        }

        /// <summary>
        /// Keeps the typed percent within 10 to 200, the same bounds ScaleCov applies as factors
        /// 0.1 to 2. Unparsable text resets to 100, and text already in range is left unchanged.
        /// </summary>
        private void ScaleTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            double result;
            if (!double.TryParse(ScaleTextBox.Text, out result))
            {
                ScaleTextBox.Text = "100";
            }
            else if (result > 200)
            {
                ScaleTextBox.Text = "200";
            }
            else if (result < 10)
            {
                ScaleTextBox.Text = "10";
            }
        }

        /// <summary>
        /// Moving focus to the slider makes the text box lose focus, which runs the clamp in
        /// ScaleTextBox_LostFocus.
        /// </summary>
        private void ScaleTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ScaleSlider.Focus();
            }
        }

        /// <summary>
        /// Each wheel event changes the factor by 0.1, which is 10 percent. Only the sign of Delta
        /// matters, not its size.
        /// </summary>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta > 0)
            {
                ScaleSlider.Value += 0.1;
            }
            else
            {
                ScaleSlider.Value -= 0.1;
            }
        }

        /// <summary>
        /// Drives every drag. The first move with the button down only stores the position. Later
        /// moves compute the change since the previous event, in window coordinates, and apply it
        /// according to the handle held in m_MoveState. A move with the button up forgets the
        /// position and restores the arrow cursor. With None held no branch matches, so only the
        /// position is tracked.
        /// </summary>
        private void DockPanel_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var nowPos = e.GetPosition(this);
                if (!m_LastPos.HasValue)
                {
                    m_LastPos = nowPos;
                    return;
                }

                var dtX = nowPos.X - m_LastPos.Value.X;
                var dtY = nowPos.Y - m_LastPos.Value.Y;
                // Stored before the change is applied, so each event applies only its own
                // increment.
                m_LastPos = nowPos;

                switch (m_MoveState)
                {
                    case MouseMoveItems.Center:

                        this.Cursor = Cursors.SizeAll;
                        // Moving keeps the frame's size and shifts its offsets, clamped so the
                        // frame stays inside BlackGrid. Example: grid width 500, frame width 200,
                        // left 290 is clamped to 300.
                        var left = ColLeft.Width.Value + dtX;
                        var top = RowTop.Height.Value + dtY;
                        if (left < 0)
                        {
                            left = 0;
                        }
                        else if (left + CutBorder.ActualWidth > BlackGrid.ActualWidth)
                        {
                            left = BlackGrid.ActualWidth - CutBorder.ActualWidth;
                        }

                        if (top < 0)
                        {
                            top = 0;
                        }
                        else if (top + CutBorder.ActualHeight > BlackGrid.ActualHeight)
                        {
                            top = BlackGrid.ActualHeight - CutBorder.ActualHeight;
                        }

                        ColLeft.Width = new GridLength(left);
                        RowTop.Height = new GridLength(top);

                        break;

                    case MouseMoveItems.Top:
                        this.Cursor = Cursors.SizeNS;
                        // A negative AspectRatio means free mode.
                        if (Vm.AspectRatio < 0)
                        {
                            ChangeSizeTop(dtY);
                        }
                        else
                        {
                            // In ratio mode an edge drag reuses the neighbouring corner helper
                            // with the other delta set to zero. Dragging the top edge therefore
                            // resizes with the bottom-right corner fixed.
                            ChangeSizeLeftTopWithRatio(0, dtY);
                        }
                        break;

                    case MouseMoveItems.Bottom:
                        this.Cursor = Cursors.SizeNS;

                        if (Vm.AspectRatio < 0)
                        {
                            ChangeSizeBottom(dtY);
                        }
                        else
                        {
                            // The bottom edge uses the bottom-right helper, so the top-left corner
                            // stays fixed.
                            ChangeSizeRightBottomWithRatio(0, dtY);
                        }

                        break;

                    case MouseMoveItems.Left:
                        this.Cursor = Cursors.SizeWE;

                        if (Vm.AspectRatio < 0)
                        {
                            ChangeSizeLeft(dtX);
                        }
                        else
                        {
                            // The left edge uses the top-left helper, which keeps the bottom-right
                            // corner fixed.
                            ChangeSizeLeftTopWithRatio(dtX, 0);
                        }

                        break;

                    case MouseMoveItems.Right:
                        this.Cursor = Cursors.SizeWE;

                        if (Vm.AspectRatio < 0)
                        {
                            ChangeSizeRight(dtX);
                        }
                        else
                        {
                            ChangeSizeRightBottomWithRatio(dtX, 0);
                        }

                        break;

                    case MouseMoveItems.LeftTop:
                        this.Cursor = Cursors.SizeNWSE;
                        if (Vm.AspectRatio < 0)
                        {
                            // In free mode a corner drag is two independent edge changes.
                            ChangeSizeTop(dtY);
                            ChangeSizeLeft(dtX);
                        }
                        else
                        {
                            ChangeSizeLeftTopWithRatio(dtX, dtY);
                        }

                        break;

                    case MouseMoveItems.RightTop:
                        this.Cursor = Cursors.SizeNESW;
                        if (Vm.AspectRatio < 0)
                        {
                            ChangeSizeTop(dtY);
                            ChangeSizeRight(dtX);
                        }
                        else
                        {
                            ChangeSizeRightTopWithRatio(dtX, dtY);
                        }
                        break;

                    case MouseMoveItems.RightBottom:
                        this.Cursor = Cursors.SizeNWSE;

                        if (Vm.AspectRatio < 0)
                        {
                            ChangeSizeBottom(dtY);
                            ChangeSizeRight(dtX);
                        }
                        else
                        {
                            ChangeSizeRightBottomWithRatio(dtX, dtY);
                        }
                        break;

                    case MouseMoveItems.LeftBottom:
                        this.Cursor = Cursors.SizeNESW;

                        if (Vm.AspectRatio < 0)
                        {
                            ChangeSizeBottom(dtY);
                            ChangeSizeLeft(dtX);
                        }
                        else
                        {
                            ChangeSizeLeftBottomWithRatio(dtX, dtY);
                        }

                        break;
                }
            }
            else
            {
                m_LastPos = null;
                this.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// The handle rectangle's Tag names a MouseMoveItems value. The cast expects the sender to
        /// be a Rectangle with a string Tag.
        /// </summary>
        private void Cut_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var rect = (System.Windows.Shapes.Rectangle)sender;
            string tagStr = (string)rect.Tag;
            m_MoveState = (MouseMoveItems)Enum.Parse(typeof(MouseMoveItems), tagStr);
        }

        /// <summary>
        /// Ends the drag. Clearing m_LastPos makes the next drag start from its own first position
        /// instead of jumping.
        /// </summary>
        private void Cut_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            m_MoveState = MouseMoveItems.None;
            m_LastPos = null;
        }

        /// <summary>
        /// Passes the frame's left and right x, then its top and bottom y, read from the laid-out
        /// sizes in the crop grid's units, to the view model's cut. The dialog then closes with a
        /// true result.
        /// </summary>
        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            Vm.CutImage(ColLeft.ActualWidth, ColLeft.ActualWidth + CutBorder.ActualWidth,
                RowTop.ActualHeight, RowTop.ActualHeight + CutBorder.ActualHeight);

            DialogResult = true;
            Close();
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Draws img stretched into a new bitmap of the given size with default quality settings,
        /// and the caller must dispose the result. Loaded passes the original size, so there it is
        /// a same-size copy.
        /// </summary>
        public static System.Drawing.Image ChangeImgSize(System.Drawing.Image img, int newWidth, int newHeight)
        {
            Bitmap bitmap = new Bitmap(newWidth, newHeight);
            Graphics graphics = Graphics.FromImage(bitmap);

            graphics.CompositingQuality = CompositingQuality.Default;
            graphics.SmoothingMode = SmoothingMode.Default;
            graphics.InterpolationMode = InterpolationMode.Default;
            graphics.DrawImage(img, new Rectangle(0, 0, newWidth, newHeight), 0, 0, img.Width, img.Height, GraphicsUnit.Pixel);

            graphics.Dispose();
            return bitmap;
        }

        /// <summary>
        /// Re-encodes a GDI+ image as a frozen WPF bitmap. JPEG and PNG sources keep their format,
        /// and anything else is written as BMP. OnLoad caching reads the data during EndInit, so
        /// the bitmap stays usable after the using block disposes the stream. Freeze makes it
        /// read-only and usable from other threads. A decoding failure reaches the caller.
        /// </summary>
        public static BitmapSource ConvertDrawingToControl(System.Drawing.Image img)
        {
            BitmapImage bitmap = null;
            using (MemoryStream ms = new MemoryStream())
            {
                if (img.RawFormat.Guid == ImageFormat.Jpeg.Guid)
                {
                    img.Save(ms, ImageFormat.Jpeg);
                }
                else if (img.RawFormat.Guid == ImageFormat.Png.Guid)
                {
                    img.Save(ms, ImageFormat.Png);
                }
                else
                {
                    img.Save(ms, ImageFormat.Bmp);
                }

                try
                {
                    bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.StreamSource = ms;
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.EndInit();
                    bitmap.Freeze();
                }
                catch (Exception ex)
                {
                    bitmap = null;
                    throw ex;
                }
            }
            return bitmap;
        }

        /// <summary>
        /// Moves the top edge by dtY while the bottom edge (top + height) stays put. Going above 0
        /// pins top at 0 and gives the frame all the height down to the old bottom. Shrinking below
        /// MinCutHeight sets the minimum and moves top so the bottom still holds. Example: top 50,
        /// height 200, dtY -70 gives top 0 and height 250.
        /// </summary>
        private void ChangeSizeTop(double dtY)
        {
            var nowTop = RowTop.Height.Value;
            var cutHeight = CutBorder.Height;

            if (nowTop + dtY < 0)
            {
                RowTop.Height = new GridLength(0);
                CutBorder.Height = nowTop + cutHeight;
            }
            else if (CutBorder.Height - dtY < Vm.MinCutHeight)
            {
                RowTop.Height = new GridLength(nowTop + cutHeight - Vm.MinCutHeight);
                CutBorder.Height = Vm.MinCutHeight;
            }
            else
            {
                RowTop.Height = new GridLength(nowTop + dtY);
                CutBorder.Height -= dtY;
            }
        }

        /// <summary>
        /// Moves the bottom edge with top fixed, keeping the height between MinCutHeight and the
        /// space below top in BlackGrid. Example: grid 300, top 100, height 150, dtY 80 gives
        /// height 200.
        /// </summary>
        private void ChangeSizeBottom(double dtY)
        {
            if (CutBorder.Height + dtY < Vm.MinCutHeight)
            {
                CutBorder.Height = Vm.MinCutHeight;
            }
            else if (CutBorder.Height + dtY + RowTop.Height.Value > BlackGrid.ActualHeight)
            {
                CutBorder.Height = BlackGrid.ActualHeight - RowTop.Height.Value;
            }
            else
            {
                CutBorder.Height += dtY;
            }
        }

        /// <summary>
        /// Left-edge counterpart of ChangeSizeTop: the right edge (left + width) stays fixed, left
        /// is floored at 0 and width at MinCutWidth.
        /// </summary>
        private void ChangeSizeLeft(double dtX)
        {
            var nowLeft = ColLeft.Width.Value;
            var cutWidth = CutBorder.Width;

            if (nowLeft + dtX < 0)
            {
                ColLeft.Width = new GridLength(0);
                CutBorder.Width = nowLeft + cutWidth;
            }
            else if (CutBorder.Width - dtX < Vm.MinCutWidth)
            {
                ColLeft.Width = new GridLength(nowLeft + cutWidth - Vm.MinCutWidth);
                CutBorder.Width = Vm.MinCutWidth;
            }
            else
            {
                ColLeft.Width = new GridLength(ColLeft.Width.Value + dtX);
                CutBorder.Width -= dtX;
            }
        }

        /// <summary>
        /// Right-edge counterpart of ChangeSizeBottom: left stays fixed, and width stays between
        /// MinCutWidth and the space right of left in BlackGrid.
        /// </summary>
        private void ChangeSizeRight(double dtX)
        {
            if (CutBorder.Width + dtX < Vm.MinCutWidth)
            {
                CutBorder.Width = Vm.MinCutWidth;
            }
            else if (CutBorder.Width + dtX + ColLeft.Width.Value > BlackGrid.ActualWidth)
            {
                //右侧超出
                CutBorder.Width = BlackGrid.ActualWidth - ColLeft.Width.Value;
            }
            else
            {
                CutBorder.Width += dtX;
            }
        }

        /// <summary>
        /// Resizes from the top-left with the bottom-right corner fixed, sizing by AspectRatio.
        /// exchangeY turns the vertical move into its horizontal equivalent, and exchangeX turns
        /// the horizontal move into its vertical one. Whichever axis moved farther, compared in
        /// width units, drives the change, and the other axis is derived from it. Example with
        /// ratio 2, dtX 3, dtY 4: exchangeY is 8, which beats 3, so the left edge moves 8 and the
        /// top moves 4.
        /// </summary>
        private void ChangeSizeLeftTopWithRatio(double dtX, double dtY)
        {
            var exchangeY = dtY * Vm.AspectRatio;
            var exchangeX = dtX / Vm.AspectRatio;

            var nowTop = RowTop.Height.Value;
            var nowCutHeight = CutBorder.ActualHeight;

            var nowLeft = ColLeft.Width.Value;
            var nowCutWidth = CutBorder.ActualWidth;

            double finalChangeX, finalChangeY;
            if (Math.Abs(exchangeY) > Math.Abs(dtX))
            {
                finalChangeX = exchangeY;
                finalChangeY = dtY;
            }
            else
            {
                finalChangeX = dtX;
                finalChangeY = exchangeX;
            }

            // If either edge would pass 0, the frame grows to the nearer limit instead. selfWidth
            // is the room on the left and selfHeight the room above in width units. When the room
            // above is larger, the left edge is reached first, so the frame takes all the width up
            // to its old right edge. Its height follows from the ratio, with the bottom kept.
            if (nowTop + finalChangeY < 0 || nowLeft + finalChangeX < 0)
            {
                var selfWidth = nowLeft;
                var selfHeight = nowTop * Vm.AspectRatio;
                if (selfHeight > selfWidth)
                {
                    ColLeft.Width = new GridLength(0);
                    CutBorder.Width = nowLeft + nowCutWidth;
                    var newHeight = (nowLeft + nowCutWidth) / Vm.AspectRatio;

                    RowTop.Height = new GridLength(nowTop + nowCutHeight - newHeight);
                    CutBorder.Height = newHeight;
                }
                else
                {
                    RowTop.Height = new GridLength(0);
                    CutBorder.Height = nowTop + nowCutHeight;
                    var newWidth = (nowTop + nowCutHeight) * Vm.AspectRatio;

                    ColLeft.Width = new GridLength(nowLeft + nowCutWidth - newWidth);
                    CutBorder.Width = newWidth;
                }
            }
            else if (CutBorder.Height - finalChangeY < Vm.MinCutHeight || CutBorder.Width - finalChangeX < Vm.MinCutWidth)
            {
                ColLeft.Width = new GridLength(nowLeft + nowCutWidth - Vm.MinCutWidth);
                CutBorder.Width = Vm.MinCutWidth;

                RowTop.Height = new GridLength(nowTop + nowCutHeight - Vm.MinCutHeight);
                CutBorder.Height = Vm.MinCutHeight;
            }
            else
            {
                RowTop.Height = new GridLength(nowTop + finalChangeY);
                CutBorder.Height -= finalChangeY;

                ColLeft.Width = new GridLength(ColLeft.Width.Value + finalChangeX);
                CutBorder.Width -= finalChangeX;
            }
        }

        /// <summary>
        /// Top-right drag with the bottom-left corner fixed. The negations make an upward move
        /// widen the frame and a rightward move raise the top. Example with ratio 2, dtX 0, dtY -5:
        /// exchangeY is 10, so the width grows 10 and the top rises 5. The left column never
        /// changes here.
        /// </summary>
        private void ChangeSizeRightTopWithRatio(double dtX, double dtY)
        {
            var exchangeY = -1.0 * dtY * Vm.AspectRatio;
            var exchangeX = -1.0 * dtX / Vm.AspectRatio;

            var nowTop = RowTop.Height.Value;
            var nowCutHeight = CutBorder.ActualHeight;

            var nowLeft = ColLeft.Width.Value;
            var nowCutWidth = CutBorder.ActualWidth;

            double finalChangeX, finalChangeY;
            if (Math.Abs(exchangeY) > Math.Abs(dtX))
            {
                finalChangeX = exchangeY;
                finalChangeY = dtY;
            }
            else
            {
                finalChangeX = dtX;
                finalChangeY = exchangeX;
            }

            // The limits are the grid's top and right edges. selfWidth is the room on the right
            // and selfHeight the room above in width units. The smaller room decides which edge
            // the frame is pinned to, and the bottom stays where it was.
            if (nowTop + finalChangeY < 0 || nowLeft + nowCutWidth + finalChangeX > BlackGrid.ActualWidth)
            {
                var selfWidth = BlackGrid.ActualWidth - nowLeft - nowCutWidth;
                var selfHeight = nowTop * Vm.AspectRatio;
                if (selfHeight > selfWidth)
                {
                    CutBorder.Width = BlackGrid.ActualWidth - nowLeft;
                    var newHeight = (BlackGrid.ActualWidth - nowLeft) / Vm.AspectRatio;

                    RowTop.Height = new GridLength(nowTop + nowCutHeight - newHeight);
                    CutBorder.Height = newHeight;
                }
                else
                {
                    RowTop.Height = new GridLength(0);
                    CutBorder.Height = nowTop + nowCutHeight;
                    var newWidth = (nowTop + nowCutHeight) * Vm.AspectRatio;

                    CutBorder.Width = newWidth;
                }
            }
            else if (CutBorder.Height - finalChangeY < Vm.MinCutHeight || CutBorder.Width + finalChangeX < Vm.MinCutWidth)
            {
                CutBorder.Width = Vm.MinCutWidth;

                RowTop.Height = new GridLength(nowTop + nowCutHeight - Vm.MinCutHeight);
                CutBorder.Height = Vm.MinCutHeight;
            }
            else
            {
                RowTop.Height = new GridLength(nowTop + finalChangeY);
                CutBorder.Height -= finalChangeY;

                CutBorder.Width += finalChangeX;
            }
        }

        /// <summary>
        /// Bottom-right drag with the top-left corner fixed, so only the sizes change and the
        /// offsets stay. It chooses the driving axis as the top-left helper does, without sign
        /// changes, since moving right or down both enlarge the frame.
        /// </summary>
        private void ChangeSizeRightBottomWithRatio(double dtX, double dtY)
        {
            var exchangeY = dtY * Vm.AspectRatio;
            var exchangeX = dtX / Vm.AspectRatio;

            var nowTop = RowTop.Height.Value;
            var nowCutHeight = CutBorder.ActualHeight;

            var nowLeft = ColLeft.Width.Value;
            var nowCutWidth = CutBorder.ActualWidth;

            double finalChangeX, finalChangeY;
            if (Math.Abs(exchangeY) > Math.Abs(dtX))
            {
                finalChangeX = exchangeY;
                finalChangeY = dtY;
            }
            else
            {
                finalChangeX = dtX;
                finalChangeY = exchangeX;
            }

            // Past the right or bottom edge, the frame fills to whichever edge has less room, with
            // the bottom room converted to width units. The other side then follows from the
            // ratio.
            if (nowTop + nowCutHeight + finalChangeY > BlackGrid.ActualHeight
                || nowLeft + nowCutWidth + finalChangeX > BlackGrid.ActualWidth)
            {
                var selfWidth = BlackGrid.ActualWidth - nowLeft - nowCutWidth;
                var selfHeight = (BlackGrid.ActualHeight - nowTop - nowCutHeight) * Vm.AspectRatio;
                if (selfHeight > selfWidth)
                {
                    CutBorder.Width = BlackGrid.ActualWidth - nowLeft;
                    var newHeight = (BlackGrid.ActualWidth - nowLeft) / Vm.AspectRatio;

                    CutBorder.Height = newHeight;
                }
                else
                {
                    CutBorder.Height = BlackGrid.ActualHeight - nowTop;
                    var newWidth = (BlackGrid.ActualHeight - nowTop) * Vm.AspectRatio;

                    CutBorder.Width = newWidth;
                }
            }
            else if (CutBorder.Height + finalChangeY < Vm.MinCutHeight || CutBorder.Width + finalChangeX < Vm.MinCutWidth)
            {
                CutBorder.Width = Vm.MinCutWidth;
                CutBorder.Height = Vm.MinCutHeight;
            }
            else
            {
                CutBorder.Height += finalChangeY;
                CutBorder.Width += finalChangeX;
            }
        }

        /// <summary>
        /// Bottom-left drag with the top-right corner fixed. The negations make a leftward move
        /// grow the height, and a downward move grow the width by dtY×AspectRatio. The left offset
        /// shifts so the right edge holds.
        /// </summary>
        private void ChangeSizeLeftBottomWithRatio(double dtX, double dtY)
        {
            var exchangeY = -1.0 * dtY * Vm.AspectRatio;
            var exchangeX = -1.0 * dtX / Vm.AspectRatio;

            var nowTop = RowTop.Height.Value;
            var nowCutHeight = CutBorder.ActualHeight;

            var nowLeft = ColLeft.Width.Value;
            var nowCutWidth = CutBorder.ActualWidth;

            double finalChangeX, finalChangeY;
            if (Math.Abs(exchangeY) > Math.Abs(dtX))
            {
                finalChangeX = exchangeY;
                finalChangeY = dtY;
            }
            else
            {
                finalChangeX = dtX;
                finalChangeY = exchangeX;
            }

            // Past the left or bottom edge, the frame extends to the nearer of the two, and the
            // top and right edges stay where they were.
            if (nowTop + nowCutHeight + finalChangeY > BlackGrid.ActualHeight || nowLeft + finalChangeX < 0)
            {
                var selfWidth = nowLeft;
                var selfHeight = (BlackGrid.ActualHeight - nowTop - nowCutHeight) * Vm.AspectRatio;
                if (Math.Abs(selfHeight) > Math.Abs(selfWidth))
                {
                    ColLeft.Width = new GridLength(0);
                    CutBorder.Width = nowLeft + nowCutWidth;
                    var newHeight = (nowLeft + nowCutWidth) / Vm.AspectRatio;

                    CutBorder.Height = newHeight;
                }
                else
                {
                    CutBorder.Height = BlackGrid.ActualHeight - nowTop;
                    var newWidth = (BlackGrid.ActualHeight - nowTop) * Vm.AspectRatio;

                    ColLeft.Width = new GridLength(nowLeft + nowCutWidth - newWidth);
                    CutBorder.Width = newWidth;
                }
            }
            else if (CutBorder.Height + finalChangeY < Vm.MinCutHeight || CutBorder.Width - finalChangeX < Vm.MinCutWidth)
            {
                ColLeft.Width = new GridLength(nowLeft + nowCutWidth - Vm.MinCutWidth);
                CutBorder.Width = Vm.MinCutWidth;
                CutBorder.Height = Vm.MinCutHeight;
            }
            else
            {
                CutBorder.Height += finalChangeY;

                ColLeft.Width = new GridLength(ColLeft.Width.Value + finalChangeX);
                CutBorder.Width -= finalChangeX;
            }
        }

        #endregion Private Method
    }

    /// <summary>
    /// Two-way converter between a percent string and a zoom factor, clamped to 0.1–2 in both
    /// directions.
    /// </summary>
    public class ScaleCov : IValueConverter
    {
        /// <summary>
        /// Null or unparsable text gives 1. Otherwise the percent is divided by 100 and clamped:
        /// "150" gives 1.5, "500" gives 2, and "5" gives 0.1. Parsing uses the current culture, not
        /// the culture argument.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return 1;
            }

            var text = (string)value;
            double result;
            if (!Double.TryParse(text, out result))
            {
                return 1;
            }

            result /= 100.0;

            if (result > 2)
            {
                result = 2;
            }
            else if (result < 0.1)
            {
                result = 0.1;
            }

            return result;
        }

        /// <summary>
        /// Clamps the factor and formats it as a whole percent: 1.234 gives "123" and 3 gives
        /// "200".
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var result = (double)value;
            if (result > 2)
            {
                result = 2;
            }
            else if (result < 0.1)
            {
                result = 0.1;
            }

            return (result * 100).ToString("f0");
        }
    }
}
