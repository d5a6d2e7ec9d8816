using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;

namespace ALRADEX
{
    /// <summary>
    /// Takes one screen image for FormTest's capture loop.
    /// </summary>
    public static class ScreenCapture
    {
        private static int saveCount = 0;

        /// <summary>
        /// Waits timerDelay ms, then grabs the width x height area at (left, top), or, when
        /// isActWnd is false, at the current position of window hWnd, and writes it to path in
        /// fmt (JPEG at jpgQuality). With saveFlag each image is also kept as name_N.ext beside path.
        /// </summary>
        public static void capture(int width, int height, IntPtr hWnd, int left, int top, string path,
            ImageFormat fmt, int timerDelay, bool saveFlag, int jpgQuality, bool isActWnd)
        {
            Thread.Sleep(timerDelay);
            if (!isActWnd)
            {
                FormTest.RECT r = new FormTest.RECT();
                if (FormTest._GetWindowRect(hWnd, ref r))
                {
                    left = r.Left;
                    top = r.Top;
                }
            }
            using (Bitmap image = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(image))
                {
                    g.CopyFromScreen(left, top, 0, 0, new Size(width, height));
                }
                save(image, path, fmt, jpgQuality);
                if (saveFlag)
                {
                    saveCount++;
                    string numbered = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)),
                        Path.GetFileNameWithoutExtension(path) + "_" + saveCount + Path.GetExtension(path));
                    save(image, numbered, fmt, jpgQuality);
                }
            }
        }

        private static void save(Bitmap image, string path, ImageFormat fmt, int jpgQuality)
        {
            if (fmt.Equals(ImageFormat.Jpeg))
            {
                foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageEncoders())
                {
                    if (codec.FormatID == ImageFormat.Jpeg.Guid)
                    {
                        EncoderParameters p = new EncoderParameters(1);
                        p.Param[0] = new EncoderParameter(Encoder.Quality, (long)jpgQuality);
                        image.Save(path, codec, p);
                        return;
                    }
                }
            }
            image.Save(path, fmt);
        }
    }
}
