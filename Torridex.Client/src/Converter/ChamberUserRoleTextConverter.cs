/*
 * Turns a ChamberUserRole value into a fixed Chinese description for WPF data binding, with its
 * own text for each of the four named roles; ConvertBack returns null for any input.
 */
using Torridex.Service.Data;
using System;
using System.Windows.Data;

namespace Torridex.Client.Converter
{
    [ValueConversion( typeof( ChamberUserRole ), typeof( String ) )]
    public class ChamberUserRoleTextConverter : IValueConverter
    {
        public Object Convert( Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture )
        {
            // An unboxing cast, so a null value or a value of another type throws here instead of
            // producing text.
            ChamberUserRole role = (ChamberUserRole)value;

            String result = null;

            switch ( role )
            {
                case ChamberUserRole.Visitor:
                    result = "滥竽充数的游客";
                    break;
                case ChamberUserRole.Member:
                    result = "允许交互和聊天";
                    break;
                case ChamberUserRole.Manager:
                    result = "拥有管理权限";
                    break;
                case ChamberUserRole.Creator:
                    result = "展厅的所有者";
                    break;
                // Any other value, such as an undefined enum number, leaves result null, so the
                // binding receives null.
                default:
                    break;
            }

            return result;
        }

        public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            return null;
        }
    }
}
