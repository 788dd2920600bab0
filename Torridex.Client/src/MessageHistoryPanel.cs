/*
 * A WPF UserControl whose shown code only builds its content. Its constructor calls
 * InitializeComponent, which loads the control's paired XAML markup and wires up its named
 * elements. The property, handler and method sections hold no members.
 */
using Torridex.Service.Data;
using Torridex.Util;
using System.Windows.Controls;

namespace Torridex.Client
{
    public partial class MessageHistoryPanel : UserControl
    {
        //****************************************************************
        // Constructors
        //****************************************************************
        #region Constructors
        public MessageHistoryPanel()
        {
            // Must run first in the constructor, since named elements from the markup stay null
            // until it returns.
            InitializeComponent();
        }
        #endregion

        //****************************************************************
        // Computed Properties
        //****************************************************************
        #region Computed Properties
        #endregion

        //****************************************************************
        // Event Handlers
        //****************************************************************
        #region Event Handlers
        #endregion

        //****************************************************************
        // Public Methods
        //****************************************************************
        #region Public Methods
        #endregion
    }
}
