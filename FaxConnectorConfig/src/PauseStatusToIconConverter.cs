/*
 * Turns a Windows service status into a ribbon icon. Two bitmaps are loaded once in the static
 * constructor and shared by every converter instance. Convert picks one of them for each status
 * and never builds a new image.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;

using System.Resources;
using System.ServiceProcess;

namespace FaxConnectorConfig{

	public class PauseStatusToIconConverter:IValueConverter
	{
		public PauseStatusToIconConverter()
		{
		}

        private static BitmapImage _runImage;
        private static BitmapImage _pausedImage;

        /// <summary>
        /// BitmapImage needs its source set between BeginInit and EndInit. The pack URIs point at
        /// images embedded in the FaxConnectorConfig assembly. The run image is loaded from
        /// Pause.png and the paused image from Run.png.
        /// </summary>
        static PauseStatusToIconConverter()
        {
            _runImage = new BitmapImage();
            _runImage.BeginInit();
            _runImage.UriSource = new Uri("pack://application:,,,/FaxConnectorConfig;component/Images/Ribbon/Processing/Pause.png");
            _runImage.EndInit();

            _pausedImage = new BitmapImage();
            _pausedImage.BeginInit();
            _pausedImage.UriSource = new Uri("pack://application:,,,/FaxConnectorConfig;component/Images/Ribbon/Processing/Run.png");
            _pausedImage.EndInit();
        }

		#region IValueConverter Members

        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            // Null yields the paused image. Any non-null value must be a boxed
            // ServiceControllerStatus, or the unboxing cast throws.
            BitmapImage retVal = _pausedImage;

            if ( value != null )
            {
				ServiceControllerStatus status = (ServiceControllerStatus) value;

				// Only Running and ContinuePending get the run image. Stopped, Paused,
				// StartPending and the other pending states get the paused image.
				if ( status == ServiceControllerStatus.Running ||
                	 status == ServiceControllerStatus.ContinuePending )
                {
                    retVal = _runImage;
                }
				else
            	{
                   retVal = _pausedImage;
            	}
            }

            return retVal;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	
		#endregion
	}

}
