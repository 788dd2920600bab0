/*
 * Carries registration form input in a plain class whose public read/write properties serialize
 * implicitly. Password and ConfirmPassword are marked IgnoreDataMember, so data contract
 * serialization leaves them out.
 */
using System.Runtime.Serialization;

namespace Torridex.Service.Data
{
    public class RegigsterData
    {
        /// <summary>
        /// Email and Name start as empty strings, while the other strings start null and Sex starts
        /// at 0.
        /// </summary>
        string _email = string.Empty;
        string _name = string.Empty;
        string _password;
        string _confirmPassword;

        string securityPassword;
        int sex;
        string countryRegion;
        string state;
        string city;

        public string Email { get { return _email; } set { _email = value; } }
        public string Name { get { return _name; } set { _name = value; } }

        //不会被作为参数传入Service
        [IgnoreDataMember]
        public string Password { get { return _password; } set { _password = value; } }
        [IgnoreDataMember]
        public string ConfirmPassword { get { return _confirmPassword; } set { _confirmPassword = value; } }

        /// <summary>
        /// SecurityPassword has no IgnoreDataMember, so unlike Password it is serialized.
        /// </summary>
        public string SecurityPassword { get { return securityPassword; } set { securityPassword = value; } }
        public int Sex { get { return sex; } set { sex = value; } }
        public string CountryRegion { get { return countryRegion; } set { countryRegion = value; } }
        public string State { get { return state; } set { state = value; } }
        public string City { get { return city; } set { city = value; } }
    }
}
