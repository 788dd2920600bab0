/*
 * Sign-in outcomes; None (0) is the default and Ok is 1.
 */
namespace Torridex.Service.Data {

    public enum SigninResult {
        None = 0,
        Ok,
        InvalidAccount,
        InvalidPassword,
        Kicked,
        InvalidVersion
    }

}
