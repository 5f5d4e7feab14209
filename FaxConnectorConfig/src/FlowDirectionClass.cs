using System.Windows;
using System.Globalization;

namespace FaxConnectorConfig
{
    /// <summary>
    /// Simple class to handle LTR/RTL layouts. This class
    /// is instantiated as a resource and then used to set
    /// the controls FlowDirection using a binding.
    /// </summary>
    public class FlowDirectionClass
    {
        #region Constructors

        /// <summary>
        /// Creates a FlowDirectionClass class
        /// </summary>
        public FlowDirectionClass()
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the Flow direction from the system culture info.
        /// </summary>
        public FlowDirection Flow
        {
            // Evaluated on every read from CurrentUICulture. The class raises no change
            // notification, so a binding keeps the direction it read first.
            get
            {
                FlowDirection ret = FlowDirection.LeftToRight;
                if (CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft)
                {
                    ret = FlowDirection.RightToLeft;
                }
                return ret;
            }
        }

        #endregion
    }
}
