/*
 * Add-contact states with fixed values 0 to 3; Request (0) is the default.
 */
namespace Torridex.Service.Data {

    public enum AddContactState {
        Request = 0,
        Confirm = 1,
        Allow = 2,
        Refuse = 3
    }

}
