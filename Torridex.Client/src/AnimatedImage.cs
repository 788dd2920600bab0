using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Torridex.Client {

    /// <summary>
    ///   Animated image. Uses GDI+ to rotate the frames.
    /// </summary>
    public class AnimatedImage : System.Windows.Controls.Image, IDisposable {
        #region DLL Externals

        [DllImport("gdi32.dll")]
        public static extern IntPtr DeleteObject(IntPtr hObject);

        #endregion DLL Externals

        #region Instance Fields

        private bool disposed;
        private MemoryStream _buffer;
        private System.Drawing.Bitmap _gdiImage;

        #endregion Instance Fields

        /// <summary>
        ///   Initializes a new instance of the <see
        ///    cref="AnimatedImage" /> class.
        /// </summary>
        /// <param name="stream "> The stream. </param>
        public AnimatedImage(Stream stream) {
            // Non-seekable streams are first copied into a memory buffer so the decoder can read
            // them.
            if(stream == null)
                throw new ArgumentNullException("stream");

            BitmapDecoder decoder = null;
            if(stream.CanSeek) {
                decoder = BitmapDecoder.Create(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            }
            else {
                _buffer = new MemoryStream();
                stream.CopyTo(_buffer);
                _buffer.Position = 0;
                decoder = BitmapDecoder.Create(_buffer, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            }
            // Only multi-frame images take the GDI+ animation path; single frames display the
            // first decoded frame directly.
            if(decoder.Frames.Count > 1) {
                // Builds the GDI+ bitmap from the buffer (or the seekable stream), read again from its start.
                (_buffer ?? stream).Position = 0;
                _gdiImage = new System.Drawing.Bitmap(_buffer ?? stream);
                _gdiImage.RotateFlip(RotateFlipType.RotateNoneFlipNone);

                if(_gdiImage != null) {
                    FrameDimension dimension = new FrameDimension(_gdiImage.FrameDimensionsList[0]);
                    int frameCount = _gdiImage.GetFrameCount(dimension);

                    if(frameCount > 1) {
                        _gdiImage.SelectActiveFrame(dimension, 0);
                        this.Source = this.GetBitmapSource(_gdiImage);

                        _gdiImage.SelectActiveFrame(dimension, 0);
                        this.Source = this.GetBitmapSource(_gdiImage);
                        // The animator raises frame changes off the UI thread, which is why the
                        // handler marshals through the dispatcher.
                        ImageAnimator.Animate(this._gdiImage, this.OnFrameChanged);
                    }
                }
            }
            else {
                this.Source = decoder.Frames[0];
            }
        }

        /// <summary>
        ///   Handles the FrameChanged event of the GdiImage control.
        /// </summary>
        /// <param name="sender "> The source of the event. </param>
        /// <param name="e "> The <see cref="System.EventArgs " /> instance containing the event data. </param>
        private void OnFrameChanged(object sender, EventArgs e) {
            // Each frame advances the animator and replaces Source with a fresh bitmap, then
            // forces a collection to release the previous one.
            if(this._gdiImage != null) {
                Dispatcher.BeginInvoke(new Action(delegate {
                    if(_gdiImage == null || this.Source == null) return;
                    ImageAnimator.UpdateFrames(_gdiImage);
                    this.Source = this.GetBitmapSource(_gdiImage);

                    GC.Collect();
                }));
            }
        }


        /// <summary>
        ///   Gets the bitmap source.
        /// </summary>
        /// <param name="bitmap"> The bitmap. </param>
        /// <returns> </returns>
        private BitmapSource GetBitmapSource(System.Drawing.Bitmap bitmap) {
            // The HBITMAP from GetHbitmap is a GDI handle that must be deleted after copying or it
            // leaks once per frame.
            IntPtr handle = IntPtr.Zero;

            handle = bitmap.GetHbitmap();

            BitmapSizeOptions sizeOptions = BitmapSizeOptions.FromEmptyOptions();
            BitmapSource bs = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(handle, IntPtr.Zero, Int32Rect.Empty, sizeOptions);
            DeleteObject(handle);

            return bs;
        }

        /// <summary>
        ///   Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing "> <c>true </c> to release both managed and unmanaged
        ///   resources; <c>false </c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing) {
            // Disposes the buffer and bitmap once; repeated calls do nothing.
            if(!this.disposed) {
                if(this._buffer != null) {
                    this._buffer.Dispose();
                    this._buffer = null;
                }
                if(this._gdiImage != null) {
                    ImageAnimator.StopAnimate(this._gdiImage, this.OnFrameChanged);
                    this._gdiImage.Dispose();
                    this._gdiImage = null;
                }
                this.disposed = true;
            }
        }

        #region IDisposable Members

        /// <summary>
        ///   Releases unmanaged and - optionally - managed resources
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable Members
    }
}
