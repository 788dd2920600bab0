using System.Text;

namespace Torridex.Client
{
    /// <summary>
    /// 保存的密码形式。Convert 把输入的密码变为保存形式，同一调用再把保存形式还原，
    /// 可见 ASCII 字符两两互换，其余字符不变；空密码为空字符串。
    /// </summary>
    public static class SecurityPassword
    {
        public static string Convert(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder(password.Length);
            foreach (char c in password)
            {
                sb.Append(c >= '!' && c <= '~' ? (char)('!' + '~' - c) : c);
            }
            return sb.ToString();
        }
    }
}
