/*
 * Turns an ImageData object's encoded bytes into a WPF bitmap for display, returning null when
 * there is no object or no bytes. It also offers a static helper that redraws a frame at a given
 * pixel size with a chosen scaling mode. Convert hands back the first decoded frame, and
 * ConvertBack returns null, so binding runs one way.
 */
using Velledex.CCS.Common.Data;
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    public class ObjectToImageConverter : ConverterMarkupExtension<ObjectToImageConverter>
    {
        /// <summary>
        /// Convert the image data to a bitmap.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ImageData vm = null;
            vm = value as ImageData;
            // Any value other than an ImageData, including null, gives no image.
            if (vm == null)
            {
                return null;
            }
            byte[] imageBytes = vm.Data;
            if (imageBytes == null || imageBytes.Length == 0)
            {
                return null;
            }
            using (Stream pixelDataStream = new MemoryStream(imageBytes))
            {
                // OnLoad makes the decoder read all pixels now, so the frame stays usable after
                // the using block closes the memory stream.
                BitmapDecoder bitmapDecoder = BitmapDecoder.Create(pixelDataStream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                // Only the first frame is used; later frames of a multi-frame image are dropped.
                if (bitmapDecoder.Frames.Count > 0)
                {
                    var bitmapSource = bitmapDecoder.Frames[0];
                    return bitmapSource;
                }
            }
            return null;

        }

        /// <summary>
        /// 调整图片分辨率和大小
        /// </summary>
        /// <param name="photo">原始图片分辨率</param>
        /// <param name="width">调整宽度</param>
        /// <param name="height">调整高度</param>
        /// <param name="scalingMode">调整模式</param>
        /// <returns></returns>
        public static BitmapFrame ResizeImage(BitmapFrame photo, int width, int height, BitmapScalingMode scalingMode)
        {
            DrawingGroup group = new DrawingGroup();
            RenderOptions.SetBitmapScalingMode(group, scalingMode);
            // The image is stretched to fill width by height, so its aspect ratio is not kept.
            group.Children.Add(new ImageDrawing(photo, new Rect(0, 0, width, height)));
            DrawingVisual dv = new DrawingVisual();
            using (DrawingContext dc = dv.RenderOpen())
            {
                dc.DrawDrawing(group);
            }
            //转换成Bitmap
            RenderTargetBitmap rtb = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Default);
            // Rendering at 96 DPI makes one device-independent unit equal one pixel, so the output
            // bitmap is exactly width by height pixels.
            rtb.Render(dv);

            return BitmapFrame.Create(rtb);
        }

        /// <summary>
        /// Convert the object value back.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
