/*
 * Shows the waiting bitmap resource as an animated WPF Image. On load the GDI+ bitmap sizes the
 * control and is converted to a WPF BitmapSource. While animation runs, ImageAnimator raises
 * frame-change events off the UI thread; these are queued to the Dispatcher, where the bitmap is
 * advanced and converted again into a new Source. The bitmap and bitmapSource fields are shared by
 * these steps, so StartAnimate needs the Loaded handler to have set the bitmap first, and
 * unloading stops the animation.
 */
namespace SOLLATRA.Controls
{
	using System;
	using System.Drawing;
	using System.Runtime.InteropServices;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Interop;
	using System.Windows.Media.Imaging;
    using SOLLATRA.Properties;
    using System.Windows.Threading;
    public class AnimatedImageControl : System.Windows.Controls.Image
	{
		#region Fields (2) 

		/// <summary>
		/// GDI+ image whose frames ImageAnimator advances; it is assigned only in the Loaded
		/// handler.
		/// </summary>
		private Bitmap bitmap;
		/// <summary>
		/// Latest WPF copy of the current frame; GetBitmapSource both overwrites this field and
		/// returns it.
		/// </summary>
		private BitmapSource bitmapSource;
		#endregion Fields 

		#region Imports (1) 

		/// <summary>
		/// Frees the GDI bitmap handle that GetHbitmap allocates.
		/// </summary>
		[DllImport("gdi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern bool DeleteObject(IntPtr hObject);

		#endregion Imports 

		#region Constructors (1) 

        /// <summary>
        /// init gif image file
        /// </summary>
		public AnimatedImageControl()
		{
            // The bitmap is loaded on Loaded rather than in the constructor, and Unloaded stops
            // the animation so frame events end once the control leaves the tree.
            this.Loaded += new RoutedEventHandler(AnimatedImageControl_Loaded);
            this.Unloaded+=new RoutedEventHandler(AnimatedImageControl_Unloaded);
        }

        /// <summary>
        /// stop animation
        /// </summary>
        private void AnimatedImageControl_Unloaded(object sender, RoutedEventArgs e)
        {
            StopAnimate();
        }

        private void AnimatedImageControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (SOLLATRA.Properties.Resources.waiting != null)
            {
                bitmap = SOLLATRA.Properties.Resources.waiting;
                // The control takes the bitmap's pixel size, so a 32×32 image gives a 32×32
                // control.
                Width = bitmap.Width;
                Height = bitmap.Height;
                bitmapSource = GetBitmapSource();
                Source = bitmapSource;
            }
        }

        #endregion Constructors 

		#region Methods (6) 


		#region Protected methods (1) 

		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
		}

		#endregion Protected methods 


		#region Public methods (2) 

		public void StartAnimate()
		{
				// ImageAnimator calls OnFrameChanged on its own thread each time the next frame is
				// due.
				ImageAnimator.Animate(this.bitmap, new EventHandler(this.OnFrameChanged));
		}

		public void StopAnimate()
		{
            // A new delegate that wraps the same method on the same instance compares equal to the
            // one passed to Animate, so it removes that subscription.
            ImageAnimator.StopAnimate(bitmap, new EventHandler(this.OnFrameChanged));
		}

		#endregion Public methods 


		#region Private methods (3) 

		private void FrameUpdatedCallback()
		{
            // Advances the bitmap to the frame that is due before it is copied.
            ImageAnimator.UpdateFrames();

			if (this.bitmapSource != null)
			{
				// Freezes the outgoing source so the replaced image is immutable.
				this.bitmapSource.Freeze();
			}

			bitmapSource = GetBitmapSource();

			this.Source = bitmapSource;
			this.InvalidateVisual();
		}

		private BitmapSource GetBitmapSource()
		{
			IntPtr handle = IntPtr.Zero;

			try
			{
				// GetHbitmap allocates a GDI handle that must be released even if the conversion
				// throws, hence the finally block.
				handle = bitmap.GetHbitmap();
                bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
					handle, IntPtr.Zero, Int32Rect.Empty,
					System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
			}
			finally
			{
				if (handle != IntPtr.Zero)
				{
                    DeleteObject(handle);
				}
			}

			return bitmapSource;
		}

		private void OnFrameChanged(object sender, EventArgs e)
		{
            // Frame events arrive on ImageAnimator's thread, but Source may only be set on the
            // Dispatcher's thread; BeginInvoke queues the update without blocking the animator.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new FrameUpdatedEventHandler(FrameUpdatedCallback));
		}

		#endregion Private methods 


		#endregion Methods 

		#region Delegates and Events (1) 


		// Delegates (1) 

		public delegate void FrameUpdatedEventHandler();

		#endregion Delegates and Events 
	}
}
