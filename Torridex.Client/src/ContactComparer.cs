/*
 * Orders contacts for the contact tree: Published contacts first, then by name using the current
 * culture's rules.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using H.NotifyIcon;
using File = System.IO.File;
using Form = System.Windows.Forms.Form;
using FormsApplication = System.Windows.Forms.Application;
using Bitmap = System.Drawing.Bitmap;
using Point = System.Drawing.Point;
using Torridex.Service.Data;
using Torridex.Zdh;

using Application = System.Windows.Application;
using Binding = System.Windows.Data.Binding;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using ComboBox = System.Windows.Controls.ComboBox;
using DataFormats = System.Windows.DataFormats;
using DragEventArgs = System.Windows.DragEventArgs;
using Message = System.Windows.Forms.Message;
using MessageBox = System.Windows.MessageBox;
using Panel = System.Windows.Controls.Panel;
using TextBox = System.Windows.Controls.TextBox;
using ToolTip = System.Windows.Controls.ToolTip;
using UserControl = System.Windows.Controls.UserControl;
using Window = System.Windows.Window;

namespace Torridex.Client
{
    /// <summary>
    /// 联系人树中的次序：在线（Published）的在前，其余按名字。
    /// </summary>
    public class ContactComparer : IComparer<Contact>
    {
        /// <summary>
        /// The comparer holds no state, so one shared instance serves every caller without changing
        /// results.
        /// </summary>
        public static ContactComparer Instance = new ContactComparer();

        /// <summary>
        /// Both arguments are dereferenced directly, so both must be non-null.
        /// </summary>
        public int Compare(Contact x, Contact y)
        {
            // Comparing y's flag to x's reverses bool order (false before true). A Published x
            // against a non-Published y gives -1, so x sorts first; equal flags give 0 and fall
            // through to the names.
            int online = (y.ContactState == ContactStatusEnum.Published).CompareTo(x.ContactState == ContactStatusEnum.Published);
            // Names are compared under CurrentCulture, so the order can differ between user
            // locales. string.Compare accepts null names and sorts them first.
            return online != 0 ? online : string.Compare(x.Name, y.Name, System.StringComparison.CurrentCulture);
        }
    }
}
